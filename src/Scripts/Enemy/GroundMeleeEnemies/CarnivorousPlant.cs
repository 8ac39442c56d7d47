/*
 * Carnivorous plant driven by its child trigger zones rather than by its own collisions. Update
 * mirrors the sprite to face the player's x, except while the plant is attacking or dead. birth
 * and slumber play their animations only when the sleeping flag actually changes. attack picks a
 * bite direction from the calling zone's name. The SFX methods are animation events that play
 * sounds only while visible.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;


namespace Enemy {
  public class CarnivorousPlant : MonoBehaviour {
    bool isAttacking;
    /// <summary>
    /// Because this starts false, the unflipped sprite counts as facing left, and a player to the
    /// right on the first frame causes an immediate flip.
    /// </summary>
    bool facingRight;
    bool sleeping = true;
    bool dead;
    GameObject root;
    
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
    
    // Update is called once per frame
    void Update () {
        if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x
        && facingRight == false && !isAttacking && !dead)
        {
            Vector3 normalScale = transform.localScale;
            normalScale.x = -normalScale.x;
            transform.localScale = normalScale;
            facingRight = true;
        } else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x
        && facingRight == true && !isAttacking && !dead)
        {
            Vector3 normalScale = transform.localScale;
            normalScale.x = -normalScale.x;
            transform.localScale = normalScale;
            facingRight = false;
        }
    }

    void OnDeath()
    {
        dead = true;
    }

    void OnIdleAnimationStart()
    {
        isAttacking = false;
    }

    public void attack(GameObject attackRange)
    {
        // isAttacking blocks further bites and any turning until the idle animation's start event
        // clears it.
        if (!isAttacking)
        {
            // The names are checked one by one, so a zone with any other name plays no animation
            // but still sets isAttacking.
            if (attackRange.name == "AttackRange1")
            {
                transform.GetComponent<Animator>().SetTrigger("AttackFront");
            }
            if (attackRange.name == "AttackRange2")
            {
                transform.GetComponent<Animator>().SetTrigger("AttackDiagonal");
            }
            if (attackRange.name == "AttackRange3")
            {
                transform.GetComponent<Animator>().SetTrigger("AttackUp");
            }
            isAttacking = true;
        }
    }

    public void birth(GameObject birthRange)
    {
        if (sleeping && birthRange.name == "BirthRange")
        {
            transform.GetComponent<Animator>().SetTrigger("Birth");
            sleeping = false;
        }
    }

    public void slumber(GameObject birthRange)
    {
        if (!sleeping && birthRange.name == "BirthRange")
        {
            transform.GetComponent<Animator>().SetTrigger("Slumber");
            sleeping = true;
        }
    }

    public void OnAnimationSFXBirthFrame()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Plant_Birth", gameObject);
        }
    }

    public void OnAnimationSFXBiteFrame()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Plant_Bite", gameObject);
        }
    }

    public void OnAnimationSFXDeathFrame()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Plant_Death", gameObject);
        }
    }

  }
}
