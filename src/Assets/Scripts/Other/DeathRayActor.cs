/*
 * Plays the sound named by SFXName on this object through Root's SFXManager in startSFX, and in
 * stopSFX lowers it to volume 0 instead of stopping it.
 */
using UnityEngine;

public class DeathRayActor : MonoBehaviour
{
    public string SFXName;
    private GameObject root;

    // Use this for initialization
    void Start()
    {
        this.root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void startSFX()
    {
        this.root.GetComponent<MelteLor.SFXManager>().playSound(this.SFXName, this.gameObject, true);
        // Raises the just-started sound to volume 100 with a 0.1 argument; stopSFX uses 0 and 0.3
        // for the fade-out.
        this.root.GetComponent<MelteLor.SFXManager>().setSFXVol(this.SFXName, this.gameObject, 100, 0.1f);
    }

    void stopSFX()
    {
        this.root.GetComponent<MelteLor.SFXManager>().setSFXVol(this.SFXName, this.gameObject, 0, 0.3f);
    }
}
