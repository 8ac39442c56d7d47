using UnityEngine;

// A fungus the Treant sends out: floats from where it is born to targetPosition and stays there
public class FloatingFungus : MonoBehaviour
{
    public float timeToReachPosition = 1.0f;
    public Vector3 targetPosition;

    void Start()
    {
        GetComponent<Rigidbody2D>().velocity = (targetPosition - transform.position) / timeToReachPosition;
    }

    void Update()
    {
        if (timeToReachPosition <= 0)
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            transform.position = targetPosition;
            enabled = false;
        }

        timeToReachPosition -= Time.deltaTime;
    }
}
