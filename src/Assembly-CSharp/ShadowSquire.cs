/*
 * Swings a shadow icon along an arc around its object and, while the knight charges a shot,
 * launches a shadow projectile from the icon and hides the icon. The cooldown then stays at
 * int.MaxValue, so no further shot is possible until shadowReturn restarts it and shows the icon
 * again. Level updates pick the cooldown for levels 1 to 3. The activated flag is switched by the
 * cutscene, stop, resume, start and death messages.
 */
using UnityEngine;

public class ShadowSquire : MonoBehaviour
{
    public float radius = 1f;

    public float speed = 100f;

    public float ROFlvl1 = 5.0f;
    public float ROFlvl2 = 2.0f;
    public float ROFlvl3 = 1.0f;

    public float maxAngle;
    public float minAngle;

    public GameObject shadowProjectile;

    private UnityEngine.GameObject root;
    private UnityEngine.Transform icon;
    private Squire squire;
    private Animator anim;

    private bool isAnimating;

    private float ROFCounter;
    private float currentROF;
    private bool canShoot;

    private float degrees;

    private bool activated = false;

    /// <summary>
    /// The cooldown is chosen from the level at wake time; any level other than 1, 2 or 3 gets
    /// int.MaxValue, which keeps the squire from reloading.
    /// </summary>
    void Awake()
    {
        squire = GetComponent<Squire>();
        if (squire == null)
            return;

        switch (squire.level)
        {
            case 1:
                currentROF = ROFlvl1;
                break;
            case 2:
                currentROF = ROFlvl2;
                break;
            case 3:
                currentROF = ROFlvl3;
                break;
            default:
                currentROF = int.MaxValue;
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        root = UnityEngine.GameObject.Find("Root");;
        
        icon = transform.Find("Icon");
        ROFCounter = currentROF;
    }

    void Update()
    {
        //Posicionamiento Squire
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

        // The step is applied after the clamp, so degrees can exceed a limit for one frame before
        // being snapped back and the direction reversed.
        degrees += speed * Time.deltaTime;
        icon.localPosition = new Vector3(radius * UnityEngine.Mathf.Cos(degrees * Mathf.Deg2Rad), radius * UnityEngine.Mathf.Sin(degrees * Mathf.Deg2Rad), 0);

        //Logica de disparo
        if (squire != null)
        {
            if (GryphonKnight.GryphonKnight.instance.shotIsBeignCharged)
            {
                OnShoot();
            }
        }

        // The cooldown counts down after the shoot check, so a shot needs canShoot to have been
        // set on an earlier frame.
        if (!canShoot)
        {
            ROFCounter -= Time.deltaTime;
            if (ROFCounter <= 0)
                canShoot = true;
        }
    }

    void OnShoot()
    {
        
        if (!GryphonKnight.GryphonKnight.instance.isChangingDirection && activated)
        {
            if (canShoot)
            {
                // A level-0 squire fires nothing but still locks the cooldown below, which only
                // shadowReturn or a level update with the icon visible restarts.
                if (squire.level > 0)
                {
                    GameObject newProjectileObject = UnityEngine.GameObject.Instantiate(shadowProjectile, icon.transform.position, icon.transform.rotation)
                        as UnityEngine.GameObject;

                    // The projectile copies the icon's tint and, above level 1, its world scale,
                    // and it is handed the icon object.
                    newProjectileObject.GetComponent<SpriteRenderer>().color = icon.GetComponent<SpriteRenderer>().color;
                    if (squire.level > 1)
                    {
                        newProjectileObject.transform.localScale = icon.transform.lossyScale;
                    }
                    
                    newProjectileObject.gameObject.layer = gameObject.layer;
                    newProjectileObject.transform.parent = root.transform;
                    newProjectileObject.GetComponent<GryphonKnight.ShadowProjectile>().setSquireIcon(icon.gameObject);

                    //Desactive squire
                    icon.GetComponent<Renderer>().enabled = false;
                }

                canShoot = false;
                // Holds the squire unable to fire until shadowReturn sets the counter back to
                // currentROF.
                ROFCounter = int.MaxValue;
            }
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
                break;
            case 2:
                currentROF = ROFlvl2;
                break;
            case 3:
                currentROF = ROFlvl3;
                break;
            default:
                currentROF = int.MaxValue;
                break;
        }

        // The counter restarts only while the icon is visible, so a level change does not restart
        // it while a shadow is out.
        if (icon != null && icon.GetComponent<Renderer>().enabled)
            ROFCounter = currentROF;
    }

    void shadowReturn()
    {
        ROFCounter = currentROF;
        icon.GetComponent<Renderer>().enabled = true;
    }

    void startCutscene(string whatever)
    {
        activated = false;
        icon.GetComponent<Collider2D>().enabled = true;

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
        activated = true;
    }

    void BCPlayerDeath()
    {
        activated = false;
    }
}
