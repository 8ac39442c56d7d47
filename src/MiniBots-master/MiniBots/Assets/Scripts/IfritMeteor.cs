/*
 * Handles an Ifrit meteor after it is destroyed; the component sits on a child of the projectile
 * and acts on its parent. OnDeath disables the projectile's damage and colliders and stops it. The
 * end event of the Defeated animation then aims the parent at Ifrit's FacePivot, and Update moves
 * it there at constant speed, explodes it and reports OnHitByMeteor to the shooter.
 */
using Enemy;
using UnityEngine;

public class IfritMeteor : MonoBehaviour
{
    private bool goBackToIfrit = false;
    private float timeToReach = 0;
    private Vector2 currentVelocity;
    private Vector2 destination;
    private bool moving = false;
    private GameObject root;
    
    // Use this for initialization
    void Start ()
    {
        root = GameObject.Find("Root");
    }
	
    // Update is called once per frame
    void Update () {
		if (goBackToIfrit == true)
        {
            if (timeToReach <= 0 && moving == true)
            {
                // Snapping to the exact destination removes the overshoot or shortfall left by
                // frame-sized steps.
                transform.parent.position = new Vector3(destination.x, destination.y, transform.parent.position.z);
                moving = false;
                goBackToIfrit = false;
                GetComponent<Animator>().SetTrigger("Explode");
                if(GetComponent<Renderer>().isVisible)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("Ifrit_MeteorHitBack", gameObject);
                }
                transform.parent.GetComponent<EnemyProjectile>().father.SendMessage("OnHitByMeteor");
            }
            else if(moving == true)
            {
                timeToReach -= Time.deltaTime;
                transform.parent.Translate(currentVelocity * Time.deltaTime);
            }    
        }
		
	}
    void OnDeath()
    {
        GetComponent<Animator>().SetTrigger("Defeated");
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Ifrit_MeteorFlyBack", gameObject);
        }

        //make the defeated meteor not hurt Ifrit
        transform.parent.GetComponent<EnemyProjectile>().enabled = false;
        foreach(Collider2D collider in GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        foreach (Collider2D collider in transform.parent.GetComponents<Collider2D>())
        {
           collider.enabled = false;
        }
        transform.parent.GetComponent<EnemyProjectile>().enabled = false;

        transform.parent.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
       
    }

    void OnDefeatedAnimationEnd()
    {
        
        goBackToIfrit = true;
        transform.parent.rotation = (root.transform.rotation);
        // Mirrors Ifrit's x scale onto the meteor for the flight back.
        transform.parent.localScale = new Vector3(transform.parent.GetComponent<EnemyProjectile>().father.transform.localScale.x * -1, transform.parent.localScale.y, transform.parent.localScale.z);
        moveToPosition(transform.parent.GetComponent<EnemyProjectile>().father.transform.Find("FacePivot").transform.position, 0.5f);
    }

    /// <summary>
    /// Velocity is distance over time, e.g. going from (4, 0) to (0, 2) in 0.5 s gives (-8, 4) per
    /// second; Update counts timeToReach down to zero.
    /// </summary>
    void moveToPosition(Vector2 position, float time)
    {
        destination = position;
        currentVelocity = (position - (Vector2) transform.parent.position) / time;
        timeToReach = time;
        moving = true;
    }

    /// <summary>
    /// Received from Ifrit's OnDeath broadcast, so meteors still in flight vanish with the boss.
    /// </summary>
    void OnBCIfritDefeated()
    {
        Destroy(transform.parent.gameObject);
    }
}
