/*
 * Starts a credits character's animation once. While visible, timeToShark counts down, and below
 * zero it sets Start; an event from that animation then spawns the shark at the SharkPivot child's
 * position and rotation.
 */
using UnityEngine;


public class LorraineCredits : MonoBehaviour
{
    public GameObject shark;
    public float timeToShark;
    bool sharkOnce = true;
    GameObject sharkPivot;
    // Use this for initialization
    void Start()
    {
        sharkPivot = transform.Find("SharkPivot").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Renderer>().isVisible && sharkOnce)
        {
            timeToShark -= Time.deltaTime;
            if(timeToShark < 0)
            {
                GetComponent<Animator>().SetTrigger("Start");
                sharkOnce = false;
            }
        }
    }
    void OnSharkAnimationEvent()
    {
        Instantiate(shark, sharkPivot.transform.position, sharkPivot.transform.rotation);
    }
}
