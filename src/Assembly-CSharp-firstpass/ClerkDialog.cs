/*
 * Shows one clerk dialog text at a time, fits each text to a set width, and chains dialogs by
 * name. Start registers every Dialog in diagMap, hides all the texts and shows the first one.
 * Update moves to the dialog named by next once its duration has elapsed, and BCChangeClerkDialog
 * can also switch directly. Each switch turns the clerk's mouth sprite on for speakTime seconds
 * and resets the elapsed timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelteLor;

public class ClerkDialog : MonoBehaviour
{

    public float width;
    public float speakTime = 3;
    public List<Dialog> dialogs;
    public string clerkName;
    public GameObject clerk;

    private Dictionary<string, Dialog> diagMap = new Dictionary<string, Dialog>();
    private Dialog currentDialog;
    private float speakTimeCounter;
    private float timeSinceLastDialog;
    private string currentDialogText;



    void Start()
    {
        foreach (Dialog d in dialogs)
        {
            d.textObject.SetActive(false);
            // Dictionary.Add throws on a duplicate key, so every dialog name must be unique.
            diagMap.Add(d.name, d);
            fitDialogsTexts(d.textObject.GetComponent<TextMesh>());
        }

        // An empty dialogs list throws here, and element 0 is the opening dialog.
        currentDialog = dialogs[0];
        currentDialogText = currentDialog.textObject.GetComponent<TextMesh>().text;
        currentDialog.textObject.SetActive(true);
        startSpeakAnimation();
    }

    void Update()
    {
        timeSinceLastDialog += Time.deltaTime;
        // Auto-advance needs both a non-empty next and a positive duration; with duration 4, the
        // switch happens on the first frame after 4 seconds.
        if (currentDialog.next != "" && currentDialog.duration > 0 && timeSinceLastDialog > currentDialog.duration)
        {
            BCChangeClerkDialog(currentDialog.next);
        }
        if(speakTimeCounter > 0)
        {
            speakTimeCounter -= Time.deltaTime;
            if(speakTimeCounter <= 0)
            {
                clerk.transform.Find("Mouth").GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        // Comparing with the cached text catches text changed at runtime, so the new text is
        // refitted to width.
        if(currentDialogText != currentDialog.textObject.GetComponent<TextMesh>().text)
        {
            fitDialogsTexts(currentDialog.textObject.GetComponent<TextMesh>());
        }
    }

    void BCChangeClerkDialog(string dialogName)
    {
        currentDialog.textObject.SetActive(false);
        // An unknown name throws KeyNotFoundException after the old text has already been hidden.
        currentDialog = diagMap[dialogName];
        currentDialog.textObject.SetActive(true);
        fitDialogsTexts(currentDialog.textObject.GetComponent<TextMesh>());
        currentDialogText = currentDialog.textObject.GetComponent<TextMesh>().text;
        startSpeakAnimation();
        timeSinceLastDialog = 0;
        if (currentDialog.triggerAchievement)
        {
            Achievement.addToCollection(AchievementConstants.ST_SHOP_KEEPER_TEXT, clerkName);
        }
    }

    void startSpeakAnimation()
    {
        speakTimeCounter = speakTime;
        clerk.transform.Find("Mouth").GetComponent<SpriteRenderer>().enabled = true;
        currentDialogText = currentDialog.textObject.GetComponent<TextMesh>().text;
    }

    void fitDialogsTexts(TextMesh mesh)
    {
        TextSize size = new TextSize(mesh);
        size.FitToWidth(width);
    }

    [System.Serializable]
    public class Dialog
    {
        public string name;
        public GameObject textObject;
        public float duration;
        public string next;
        public bool triggerAchievement;

    }

}
