/*
 * On death, plays the sandbag sound if the barricade is visible, then disables every Collider2D on
 * the barricade and its children, so the destroyed barricade stops blocking.
 */
using MelteLor;
using UnityEngine;
using UnityEngine.Rendering;

public class SandbagBarricade : MonoBehaviour
{
    private GameObject root;
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
	
    // Update is called once per frame
    void Update () {
		
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Sandbag_Death", gameObject);
        }

        foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
        {
            collider.enabled = false;
        }
        foreach (Collider2D collider in GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
    }
}
