/*
 * Plays a credits character's shoot animation once. While its renderer is visible, timeToShoot
 * counts down, and when it drops below zero the Shoot trigger fires. The animation's event then
 * spawns the projectile at the ShotPivot child's position and rotation.
 */
using UnityEngine;

public class EugeniaCredits : MonoBehaviour
{

    public GameObject projectile;
    public float timeToShoot;
    bool shootOnce = true;
    GameObject shotPivot;
    // Use this for initialization
    void Start()
    {
        shotPivot = transform.Find("ShotPivot").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Renderer>().isVisible && shootOnce)
        {
            timeToShoot -= Time.deltaTime;
            if(timeToShoot < 0)
            {
                GetComponent<Animator>().SetTrigger("Shoot");
                shootOnce = false;
            }
        }
    }
    void OnShootAnimationEvent()
    {
        Instantiate(projectile, shotPivot.transform.position, shotPivot.transform.rotation);
    }
}
