/*
 * Arrow trap whose firing is driven by animation events, since Update is empty. Start caches two
 * child shot pivots and the scene-wide "Root" object. Each shoot-end event spawns the projectile
 * prefab at the left or right pivot, parents it under Root and gives it this trap as its origin.
 * Each sound and each shot happens only while the sprite is visible to a camera, so an off-screen
 * trap stays silent and fires nothing.
 */
using UnityEngine;
using MelteLor;


namespace Enemy {
  public class ArrowTrap : MonoBehaviour {
    public GameObject projectile;

    GameObject shotPivotLeft;
    GameObject shotPivotRight;
    GameObject root;

    public bool alternate = false;
  
    // Use this for initialization
    void Start () {
        shotPivotLeft = transform.Find("ShotPivotLeft").gameObject;
        shotPivotRight = transform.Find("ShotPivotRight").gameObject;
        root = GameObject.Find("Root");
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnShootLeftAnimationEnd()
    {
        if (GetComponent<SpriteRenderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("ArrowTrap_Shoot", gameObject);
            GameObject arrowProjectile = Instantiate(projectile, shotPivotLeft.transform.position, shotPivotLeft.transform.rotation);
            arrowProjectile.transform.parent = root.transform;
            // ArrowTrapProjectile reads this in its own Start to choose its flight direction;
            // Unity runs that Start only after Instantiate has returned, so assigning it here is
            // early enough.
            arrowProjectile.GetComponent<ArrowTrapProjectile>().ArrowFather = this;
        }
    }

    void OnShootRightAnimationEnd()
    {
        if (GetComponent<SpriteRenderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("ArrowTrap_Shoot", gameObject);
            GameObject arrowProjectile = Instantiate(projectile, shotPivotRight.transform.position, shotPivotRight.transform.rotation);
            arrowProjectile.transform.parent = root.transform;
            arrowProjectile.GetComponent<ArrowTrapProjectile>().ArrowFather = this;
        }
    }

    void OnShootAnimationEvent()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("ArrowTrap_Open", gameObject);
        }
    }

    void OnDeathAnimationEvent()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("ArrowTrap_Death", gameObject);
        }
    }
  }
}
