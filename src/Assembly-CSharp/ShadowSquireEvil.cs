/*
 * Moves its Icon child around the object on a circle of the given radius, advancing speed degrees
 * per second with no limits, direction changes or other behaviour.
 */
using UnityEngine;

public class ShadowSquireEvil : MonoBehaviour
{
    public float radius = 1f;
    public float speed = 100f;

    private UnityEngine.GameObject root;
    private UnityEngine.Transform icon;
    private float degrees;

    // Use this for initialization
    void Start ()
    {
        root = UnityEngine.GameObject.Find("Root");
        icon = transform.Find("Icon");

    }
	
	// Update is called once per frame
	void Update ()
    {
        degrees += speed * Time.deltaTime;
        icon.localPosition = new Vector3(radius * UnityEngine.Mathf.Cos(degrees * Mathf.Deg2Rad), radius * UnityEngine.Mathf.Sin(degrees * Mathf.Deg2Rad), 0);
    }
}
