/*
 * Scrolls the credits upward every frame at scrollingSpeed times a multiplier from 0 to 5, which
 * OnUp and OnDown change. Once the Names child has been off screen for timeAfterFinish seconds,
 * the credits close. Unless skip was set, either a slideshow starts or OnSlideShowLastSlideFinish
 * is broadcast from Root. Confirm and cancel close early, but closing only acts when setLastMenu
 * supplied a menu; it returns focus there and destroys the parent object.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using GUI;
public class ScrollingCredits : MonoBehaviour
{
    public float scrollingSpeed;
    public float timeAfterFinish;
    public GameObject slideShow;
    GameObject root;
    GameObject lastMenu;
    bool skip = false;
    float currentScrollingSpeed;
    int scrollingSpeedMultiplier = 1;
    // Use this for initialization
    void Start()
    {
        root = GameObject.Find("Root");

        currentScrollingSpeed = scrollingSpeed;
    }

    
    /// <summary>
    /// Limits the end-of-credits handling to a single run.
    /// </summary>
    bool once = true;
    void Update ()
    {
        transform.Translate(new Vector3(0, scrollingSpeed*scrollingSpeedMultiplier * Time.deltaTime, 0));

        if (!transform.Find("Names").GetComponent<Renderer>().isVisible && once)
        {
            timeAfterFinish -= Time.deltaTime;
            if (timeAfterFinish <= 0)
            {
                closeScrollingCredits();
                if (!skip)
                {
                    List<int> weapons = new List<int>(GameState.GetIntArray("Artifact"));

                    // Exactly 7 entries in the Artifact array start the slideshow; any other count
                    // broadcasts the last-slide message directly.
                    if (weapons.Count == 7)
                    {
                        GameObject slide = Instantiate(slideShow, new Vector3(0, 0f, -9f), transform.rotation) as GameObject;
                        slide.transform.parent = root.transform;
                        slide.GetComponent<SlideShow>().objectToReturn = root;
                        slide.GetComponent<SlideShow>().startSlideShow();
                    }
                    else
                    {
                        root.BroadcastMessage("OnSlideShowLastSlideFinish", new object[] { 1f, 1f }, SendMessageOptions.DontRequireReceiver);
                    }
                }

                once = false;
            }
        }
    }
    public void setLastMenu(GameObject menu)
    {
        lastMenu = menu;
    }

    void OnConfirm()
    {
        closeScrollingCredits();
    }

    void OnCancel()
    {
        closeScrollingCredits();
    }
    void OnUp()
    {
        scrollingSpeedMultiplier += 1;
        if (scrollingSpeedMultiplier > 5)
        {
            scrollingSpeedMultiplier = 5;
        }
    }

    void OnDown()
    {
        scrollingSpeedMultiplier -= 1;
        // A multiplier of 0 stops the scroll; for example, from 3, two OnDown calls leave 1.
        if (scrollingSpeedMultiplier < 0)
        {
            scrollingSpeedMultiplier = 0;
        }
    }
    void closeScrollingCredits()
    {
        if (lastMenu != null)
        {
            root.SendMessage("setFocus", lastMenu);
            lastMenu.SendMessage("reactivateLabels", SendMessageOptions.DontRequireReceiver);
            skip = true;
            root.BroadcastMessage("creditsEnded");
            Destroy(gameObject.transform.parent.gameObject);
        }
    }
}
