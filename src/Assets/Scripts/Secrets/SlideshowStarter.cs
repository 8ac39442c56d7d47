/*
 * When the main camera's trigger enters this object, it spawns the slideshow at z -8 under Root,
 * sets Root as the object to return to, and starts it; each later entry spawns another.
 */
using UnityEngine;
using GUI;

public class SlideshowStarter : MonoBehaviour
{
    public GameObject slideShow;
    GameObject root;
    // Use this for initialization
    void Start()
    {
        root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "MainCamera")
        {
            GameObject slide = Instantiate(slideShow, new Vector3(0, 0f, -8f), transform.rotation) as GameObject;
            slide.transform.parent = root.transform;
            slide.GetComponent<SlideShow>().objectToReturn = root;
            slide.GetComponent<SlideShow>().startSlideShow();
        }
    }
}
