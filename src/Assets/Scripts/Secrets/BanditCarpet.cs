/*
 * Lets a bandit carpet drift away after it dies, and plays its sounds only while it is on screen.
 * OnDeath sets free, which makes Update push the body sideways against its facing and keep adding
 * upward velocity.
 */
using UnityEngine;

public class BanditCarpet : MonoBehaviour
{
    public float speed;
    public float acceleration = 10;
    bool free = false;
    GameObject root;
    // Use this for initialization
    void Start()
    {
        root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {
        if (free)
        {
            // The x velocity is overwritten every frame, so it stays constant and opposite the x
            // scale sign. For example, speed 3 and scale 1 give -3, while y keeps growing by
            // acceleration times frame time.
            GetComponent<Rigidbody2D>().velocity = new Vector2(-speed * transform.localScale.x, GetComponent<Rigidbody2D>().velocity.y);
            GetComponent<Rigidbody2D>().velocity += new Vector2(0, acceleration * Time.deltaTime);
        }
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("BanditCarpet_Death", gameObject);
            root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_WeakDeath", gameObject);
        }
        
        free = true;
        if (GetComponent<Enemy.FlyPatterns>() != null)
        {
            // Disabling FlyPatterns keeps it from steering the body while Update moves it.
            GetComponent<Enemy.FlyPatterns>().enabled = false;
        }
    }

    void OnShootSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_Throw", gameObject);
        }
    }
}
