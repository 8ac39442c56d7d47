/*
 * Drives the end-portal scene object. In Awake it swaps the knight, crossbow and gryphon sprites
 * to their alternate set when the saved KnightSkin value is 1. Its parameterless handlers, called
 * by name, play or stop sounds through the SFXManager on the Root object, destroy the dragon,
 * spawn smoke at the FX child, stop the camera shake and tell the knight to hide. Root is looked
 * up in Start, so any handler that uses it must not run before Start.
 */
using UnityEngine;

public class EndPortal : MonoBehaviour {

    public GameObject dragon;
    public GameObject knight;
    public GameObject smokeExplosionFX;
    public MainCameraBahavior mainCamera;

    private GameObject root;

	/// <summary>
	/// The costume runs in Awake rather than Start so the right sprites are enabled before the
	/// first frame is drawn.
	/// </summary>
	void Awake () {
        updateCostume();
    }

    void Start() {
        root = GameObject.Find("Root");
    }

	void Update () {
	
	}

    void enterPortal() {
        GetComponent<Animator>().SetTrigger("Enter");
    }

    void closePortal() {
        GetComponent<Animator>().SetBool("SuckKnight", true);
    }

    void OnEnterAnimationEvent() {
        // This vortex loop is stopped by the same name and object in OnAnimationEventStopShake, so
        // both names must stay in step.
        root.GetComponent<MelteLor.SFXManager>().playSound("EndPortal_Vortex", gameObject, true);
        Destroy(dragon);
    }

    void OnDragonAnimationSmokeEvent() {
        Instantiate(smokeExplosionFX, transform.Find("FX").transform.position, transform.rotation);
    }

    void OnAnimationEventStopShake() {
        root.GetComponent<MelteLor.SFXManager>().stopSFX("EndPortal_Vortex", gameObject);
        mainCamera.stopShake();
    }

    void OnHideKnightAnimationEvent() {
        knight.SendMessage("hideKnight", SendMessageOptions.DontRequireReceiver);
    }

    void OnEndPortarCloseEvent() {
        root.GetComponent<MelteLor.SFXManager>().playSound("EndPortalVortex_Close", gameObject);
    }

    void OnCrossbusterOutEvent() {
        root.GetComponent<MelteLor.SFXManager>().playSound("Crossbow_OutOfVortex", gameObject);
    }

    void OnCrossbusterBounceEvent() {
        root.GetComponent<MelteLor.SFXManager>().playSound("Crossbow_Bounce", gameObject);
    }

    void OnAquilaCryEventSFX() {
        root.GetComponent<MelteLor.SFXManager>().playSound("Aquila_Cry", gameObject);
    }

    void OnAquilaDashEventSFX() {
        // Unlike the other sounds here, the dash goes through the SFXManager on Root's GlobalSFX
        // child, not the one on Root itself.
        root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Rune_Dash", gameObject);
    }

    /// <summary>
    /// Any KnightSkin value other than 1 leaves every renderer as the prefab set it.
    /// </summary>
    void updateCostume() {
        int curCostume = MelteLor.GameState.GetInt("KnightSkin");
        if (curCostume == 1) {
            transform.Find("Gryphon").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find("Knight").GetComponent<SpriteRenderer>().enabled = false;
            transform.Find("Knight/Crossbuster").GetComponent<SpriteRenderer>().enabled = false;

            transform.Find("Knight_Alternate/AlternateCrossbuster").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find("Gryphon_Alternate").GetComponent<SpriteRenderer>().enabled = true;
            transform.Find("Knight_Alternate").GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}
