/*
 * Moves the credits on to the next part when the main camera's trigger enters this object. It
 * broadcasts a standard screen fade-out, then a fade-in 1.2 seconds later. When a black screen
 * fade-out finish arrives while activated, the camera and back camera jump to positionYForNextPart
 * and the background sprite is swapped.
 */
using UnityEngine;

public class CreditsPartChanger : MonoBehaviour
{
    public Sprite newBackGround;
    public GameObject mainCamera;
    public float positionYForNextPart;
    GameObject root;
    float delay = 0;
    /// <summary>
    /// Keeps the jump from running on fade-outs this object did not start, and limits it to once
    /// per trigger.
    /// </summary>
    bool activated = false;
    void Start()
    {
        root = GameObject.Find("Root");
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            if (delay <= 0)
            {
                root.BroadcastMessage("OnStandardScreenFadeIn", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "MainCamera")
        {
            root.BroadcastMessage("OnStandardScreenFadeOut", SendMessageOptions.DontRequireReceiver);
            delay = 1.2f;
            activated = true;
        }
    }
    
    void OnBlackScreenFadeOutFinish()
    {
        if (activated)
        {
            Vector3 cameraPosition = new Vector3(0, positionYForNextPart, -10);
            mainCamera.GetComponent<MainCameraBahavior>().SetCameraPosition(cameraPosition);
            mainCamera.transform.parent.Find("0-BackCamera").transform.position = cameraPosition;

            GameObject.Find("Root/0_Back_Layer/Background").GetComponent<SpriteRenderer>().sprite = newBackGround;

           
            activated = false;
        }
    }
}
