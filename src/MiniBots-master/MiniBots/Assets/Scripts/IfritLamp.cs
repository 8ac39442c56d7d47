using UnityEngine;

// Ifrit's lamp: it floats up once he is back in it, crosses to the other side of the screen, and lands so that he comes out again.
public class IfritLamp : MonoBehaviour
{
    public float floatHeight = 2f;
    public float timeToMove = 1f;

    private float groundHeight;
    private Vector3 destination;
    private Vector3 velocity;
    private float timeToReach;
    private bool landing;

    void Start()
    {
        groundHeight = transform.position.y;
    }

    void Update()
    {
        if (timeToReach <= 0)
        {
            return;
        }
        timeToReach -= Time.deltaTime;
        transform.position = timeToReach > 0 ? transform.position + velocity * Time.deltaTime : destination;
        if (timeToReach <= 0 && landing)
        {
            GetComponent<Animator>().SetBool("IfritIn", true);
        }
        else if (timeToReach <= 0 && transform.position.y > groundHeight)
        {
            this.SendMessage("reachedFloatingPosition");
        }
    }

    void lampFloat()
    {
        moveTo(new Vector3(transform.position.x, groundHeight + floatHeight, transform.position.z), timeToMove, false);
    }

    void lampGoToGround()
    {
        moveTo(new Vector3(transform.position.x, groundHeight, transform.position.z), timeToMove, true);
    }

    // to the other side of the camera, facing back
    void changeSide(float time)
    {
        float cameraX = Camera.main.transform.position.x;
        moveTo(new Vector3(2 * cameraX - transform.position.x, transform.position.y, transform.position.z), time, false);
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    private void moveTo(Vector3 destination, float time, bool land)
    {
        this.destination = destination;
        velocity = (destination - transform.position) / time;
        timeToReach = time;
        landing = land;
    }
}
