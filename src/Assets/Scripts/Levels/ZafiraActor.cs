/*
 * Drives the Animator through named triggers, spawns the `runningPrisioner` prefab at the
 * "PrisionerPivot" child, and plays sound effects through the SFXManager on "Root". Each `On…SFX`
 * handler plays only while the renderer is visible. `giveWeapon` plays its sound without that
 * check, through the SFXManager on Root's "GlobalSFX" child. `Start` must run before any handler,
 * since it caches both objects.
 */
using MelteLor;
using UnityEngine;

public class ZafiraActor : MonoBehaviour
{
    public GameObject runningPrisioner;
    private GameObject prisionerPivot;
    private GameObject root;

    // Start is called before the first frame update
    void Start()
    {
        root = GameObject.Find("Root");
        // If "PrisionerPivot" is not a child, `Find` returns null and reading `.gameObject`
        // throws.
        prisionerPivot = transform.Find("PrisionerPivot").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        //accelerate level
        if (Time.timeScale > 1)
        {
            // This sets the trigger on every frame while time runs faster than normal. An Animator
            // trigger stays set until a transition consumes it.
            GetComponent<Animator>().SetTrigger("AutomaticRelease");
        }
    }

    private void OnReleasePrisionerAnimationEvent()
    {
        // The spawned prefab takes the pivot's current position and rotation and has no parent.
        Instantiate(runningPrisioner, prisionerPivot.transform.position, prisionerPivot.transform.rotation);
    }

    private void releaseCivilian()
    {
        GetComponent<Animator>().SetTrigger("ReleaseCivilian");
    }

    private void releasePegasus()
    {
        GetComponent<Animator>().SetTrigger("ReleasePegasus");
    }

    private void giveWeapon()
    {
        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GiveWeaponTeleport", this.gameObject);
        GetComponent<Animator>().SetTrigger("GiveWeapon");
    }

    private void getUp()
    {
        GetComponent<Animator>().SetTrigger("GetUp");
    }

    private void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_Death", this.gameObject);
        }
    }
    
    private void OnScorpionClawSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_ScorpionClaws", this.gameObject);
        }
    }
    
    private void OnScorpionJumpSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_ScorpionJump", this.gameObject);
            // Stops the clip by the same name and object as the one passed with `true` in
            // `OnScorpionBurrowLoopSFX`.
            root.GetComponent<SFXManager>().stopSFX("Zafira_UnderearthLoop", this.gameObject);
        }
    }
    
    private void OnScorpionBurrowSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_ScorpionBurrow", this.gameObject);
        }
    }
    
    private void OnScorpionBurrowLoopSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            // This is the only call here that passes `true` as a third argument; the jump handler
            // stops this clip.
            root.GetComponent<SFXManager>().playSound("Zafira_UnderearthLoop", this.gameObject, true);
        }
    }
    
    private void OnScorpionShotSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Naja_Spit", this.gameObject);
        }
    }
    
    private void OnZafiraShotSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_SwordSlash", this.gameObject);
        }
    }
    
    /// <summary>
    /// Plays the same clip as `OnZafiraShotSFX`.
    /// </summary>
    private void OnZafiraRelaseCivilianSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_SwordSlash", this.gameObject);
        }
    }
    
    private void OnZafiraJumpLandSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_JumpLand", this.gameObject);
        }
    }
}
