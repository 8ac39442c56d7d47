/*
 * Starts a prisoner moving at a fixed velocity with a step sound from the shared GlobalSFX
 * manager, then stops that sound and destroys itself once it has been seen and leaves view.
 */
using MelteLor;
using UnityEngine;

public class RunningPrisionerZafira : MonoBehaviour
{
    private GameObject root;
    public Vector2 speed;
    /// <summary>
    /// Lets an object spawned off screen survive until it first becomes visible.
    /// </summary>
    private bool hasBeenVisible;

    // Start is called before the first frame update
    void Start()
    {
        root = GameObject.Find("Root");
        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Prisioner_Steps", this.gameObject);
        GetComponent<Rigidbody2D>().velocity = speed;
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Renderer>().isVisible)
            hasBeenVisible = true;
        else if (hasBeenVisible)
        {
            root.transform.Find("GlobalSFX").GetComponent<SFXManager>().stopSFX("Prisioner_Steps");
            Destroy(gameObject);
        }
    }

}
