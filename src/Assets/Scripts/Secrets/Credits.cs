/*
 * Runs the ending sequence. Start fades in from black, sends the camera off at a set speed and
 * broadcasts a game start. Each OnSlideShowLastSlideFinish moves it on: the first spawns the
 * scrolling credits, and a later one either awards a weapon through the magical stone or fades out
 * the music. Both of those paths set delayToLoadLevel, which Update counts down before it saves
 * and restarts the platform.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using GUI;

public class Credits : MonoBehaviour 
{
    public float cameraXSpeed;
    public float cameraYSpeed;
    public GameObject scrollingCredits;
    public MagicalStone magicalStone;
    public float magicalStoneTime = 30;
    bool firstScene = true;
    GameObject root;

    /// <summary>
    /// Negative means no countdown is running; Update only acts while this is zero or more.
    /// </summary>
    float delayToLoadLevel = -1;

    /// <summary>
    /// Set only together with the stone award, so the music stop and black screen fade-out happen
    /// once, when under 1.5 seconds of the countdown remain.
    /// </summary>
    bool gainSpecterCrossbuster = false;
	void Start () 
    {
        root = GameObject.Find("Root");
        BroadcastMessage("OnBlackScreenFadeIn", new object[] { 1f, 1f }, SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("OnBCLeftNode", new Vector2(cameraXSpeed, cameraYSpeed), SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("OnStartGame", SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        if (delayToLoadLevel >= 0)
        {
            delayToLoadLevel -= Time.deltaTime;
            if (delayToLoadLevel < 1.5 && gainSpecterCrossbuster)
            {
                root.SendMessage("stopAllMusic", 0.3, SendMessageOptions.DontRequireReceiver);
                GameObject.Find("BlackScreen").transform.position = 
                    new Vector3(GameObject.Find("BlackScreen").transform.position.x,
                                GameObject.Find("BlackScreen").transform.position.y,
                                -9.6f);
                BroadcastMessage("OnBlackScreenFadeOut", new object[] { 0.5f, 0f }, SendMessageOptions.DontRequireReceiver);
                gainSpecterCrossbuster = false;
            }
            if( delayToLoadLevel < 0f)
            {
                SaveSlots.save();
                MelteLor.Platforms.Platform.instance.Restart();
            }
        }
    }

    void OnSlideShowLastSlideFinish()
    {
        List<int> weapons = new List<int>(GameState.GetIntArray("Weapon"));

        int currentDifficulty = GameState.GetInt("CurrentDifficulty");
        // Entries other than TutorialStage are read as text with a difficulty number after a
        // colon, so an entry without a colon or number throws. The loop keeps the lowest value,
        // starting from CurrentDifficulty; for example, current 2 with entries at 2 and 1 gives 1.
        // It stops early once it reaches 0.
        List<string> levelsBeaten = new List<string>(GameState.GetStringArray("LevelsBeaten"));
        foreach (string levelName in levelsBeaten)
        {
            if (levelName != "TutorialStage")
            {
                int diff = int.Parse(levelName.Split(':')[1]);
                if (diff < currentDifficulty)
                {
                    currentDifficulty = diff;
                }
            }

            if (currentDifficulty == 0)
            {
                break;
            }
        }
        if (firstScene )
        {
            Instantiate(scrollingCredits, new Vector3(0, 0f, -8.5f), transform.rotation);
            firstScene = false;
        }
        else
        {
            // The stone is awarded only when fewer than 9 weapons are held and the lowest
            // difficulty found is exactly 2.
            if (weapons.Count < 9 && currentDifficulty == 2)
            {
                magicalStone.awardSpecterCrossbuster();
                delayToLoadLevel = magicalStoneTime;
                gainSpecterCrossbuster = true;
            }
            else
            {
                loadLevelWithMusicFadeOut(0.3f);
            }
        }
    }
    void loadLevelWithMusicFadeOut(float time)
    { 
            root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
            // The countdown runs 0.1 seconds longer than the fade time given to stopAllMusic; for
            // example, 0.3 gives 0.4 seconds before the restart.
            delayToLoadLevel = time + 0.1f;
    }
    void OnPopUp(GameObject popUpMenu)
    {
        // Spawns the pop-up 8.5 units lower in z than this object and hides its labels.
        GameObject popUp = Instantiate(popUpMenu, transform.position - new Vector3(0, 0f, 8.5f), transform.rotation);
        popUp.GetComponent<PopUp>().hideLabels();
    }
}
