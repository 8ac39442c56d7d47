/*
 * Orbits a squire icon back and forth along an arc around its object and fires a projectile from
 * the icon's shot pivot while the knight's instance reports a charging shot. Firing depends on
 * three things: a cooldown counter, an activated flag that the cutscene, stop and resume messages
 * toggle, and the knight not changing direction. BCSquireLevelUpdate picks the cooldown and
 * projectile prefab for the squire's level, and OnShoot reads both.
 */
using UnityEngine;

public class DragonSquire : MonoBehaviour
{
    public float radius = 1f;

    public GameObject projectile;
    public GameObject midLevelProjectile;
    public GameObject lastLevelProjectile;

    public float speed = 100f;

    public float ROFlvl1 = 2.0f;
    public float ROFlvl2 = 1.0f;

    public float maxAngle;
    public float minAngle;

    private UnityEngine.GameObject root;
    private UnityEngine.GameObject shotPivot;
    private UnityEngine.Transform icon;
    private Squire squire;

    private float ROFCounter;
    private bool canShoot;

    private float currentROF;
    private GameObject currentProjectile;

    private float degrees;

    private bool activated = false;

    void Awake()
    {
        currentROF = ROFlvl1;
        // The counter starts full, so the first shot waits one level-1 cooldown after the object
        // wakes.
        ROFCounter = ROFlvl1;
    }
    // Use this for initialization
    void Start()
    {
        root = UnityEngine.GameObject.Find("Root");
        squire = GetComponent<Squire>();
        icon = transform.Find("Icon");        
        shotPivot = transform.Find("Icon/ShotPivot").gameObject;
    }

    void Update()
    {
        if (!canShoot)
        {
            ROFCounter -= Time.deltaTime;
            if (ROFCounter <= 0)
                canShoot = true;
        }

        // The clamp runs before the step below, so degrees can pass a limit by one frame's step;
        // the next frame snaps it back and reverses. With maxAngle 60 and speed 100, degrees 61
        // becomes 60 and speed becomes -100.
        if (degrees > maxAngle)
        {
            speed *= -1;
            degrees = maxAngle;
        }
        else if (degrees < minAngle)
        {
            speed *= -1;
            degrees = minAngle;
        }


        if (GryphonKnight.GryphonKnight.instance.shotIsBeignCharged)
        {
            OnShoot();
        }

        degrees += speed * Time.deltaTime;
        icon.localPosition = new Vector3(radius * UnityEngine.Mathf.Cos(degrees * Mathf.Deg2Rad), radius * UnityEngine.Mathf.Sin(degrees * Mathf.Deg2Rad), 0);

    }

    void OnShoot()
    {
        if(!GryphonKnight.GryphonKnight.instance.isChangingDirection && activated && canShoot)
        {
            // At level 0 no projectile spawns, yet the cooldown below still restarts.
            if (squire.level > 0)
            {
                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Squire_DragonShot", gameObject);

                GameObject newProjectileObject = UnityEngine.GameObject.Instantiate(currentProjectile, shotPivot.transform.position, shotPivot.transform.rotation)
                    as UnityEngine.GameObject;

                // Above level 1 the projectile takes the pivot's world scale instead of its prefab
                // scale.
                if (squire.level > 1)
                    newProjectileObject.transform.localScale = transform.Find("Icon/ShotPivot").transform.lossyScale;

                newProjectileObject.gameObject.layer = gameObject.layer;
                newProjectileObject.transform.parent = root.transform;
            }

            canShoot = false;
            ROFCounter = currentROF;
        }               
    }

    void OnShootCrossbuster()
    {
        OnShoot();
    }

    void BCSquireLevelUpdate(Squire squireUpdated)
    {
        switch (squireUpdated.level)
        {
            case 1:
                currentROF = ROFlvl1;
                currentProjectile = projectile;
                break;

            case 2:
                currentROF = ROFlvl2;
                currentProjectile = midLevelProjectile;
                break;

            case 3:
                currentProjectile = lastLevelProjectile;
                break;

        }
    }

    void startCutscene(string whatever)
    {
        activated = false;
    }

    void knightResume()
    {
        startSquire();
    }

    void knightStop()
    {
        activated = false;
    }

    void startSquire()
    {
        // Activation happens only while the knight accepts input; otherwise activated keeps its
        // current value.
        if(GryphonKnight.GryphonKnight.instance.inputEnabled)
            activated = true;
    }

}
