/*
 * Plays sound effects and animator triggers for a character and has no per-frame logic of its own.
 * Start caches the scene object named Root, so every sound method relies on Start having run
 * first. Sounds go through the SFXManager on Root, except the weapon teleport sound, which uses
 * the SFXManager on Root's child GlobalSFX. Every other sound plays only while this object's
 * Renderer is visible to some camera.
 */
using UnityEngine;
using MelteLor;

public class SimielActor : MonoBehaviour
{
    private GameObject root;

	// Use this for initialization
	void Start () {
        root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void giveWeapon()
    {
        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GiveWeaponTeleport", gameObject);
        GetComponent<Animator>().SetTrigger("GiveWeapon");
    }

    void getUp()
    {
        GetComponent<Animator>().SetTrigger("GetUp");
    }

    void OnDeathSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Elf_Death", gameObject);
        }
    }

    void OnJumpAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Elf_Jump", gameObject);
        }
    }

    void OnJumpLandAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Elf_JumpLand", gameObject);
        }
    }

    void OnShootAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Elf_Shoot", gameObject);
        }
    }
}
