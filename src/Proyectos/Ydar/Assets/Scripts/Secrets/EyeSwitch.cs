/*
 * Makes an eye a switch: its death broadcasts message from Root and records message in the
 * StageParameters array. If that array already holds message at Start, the eye is killed at once
 * with activeByParam set. Receivers then get true, and the puzzle-solved sound is skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
public class EyeSwitch : MonoBehaviour {

    public string message;
    GameObject root;

    bool activeByParam = false;
    // Use this for initialization
    void Start ()
    {
        root = GameObject.Find("Root");
        List<string> parameters = new List<string>(GameState.GetStringArray("StageParameters"));
        if (parameters.Contains(message))
        {
            activeByParam = true;
            GetComponent<Enemy.Enemy>().die(false);
        }
    }

    void OnDeath()
    {
        root.BroadcastMessage(message, activeByParam, SendMessageOptions.DontRequireReceiver);
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("SecretEye_Close", gameObject);
        }
        if (!activeByParam)
        {
            root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Contextual_StagePuzzleSolved", gameObject);
        }
        List<string> parameters = new List<string>(GameState.GetStringArray("StageParameters"));
        // The Contains check keeps message from being stored twice, though the array is written
        // back either way.
        if (!parameters.Contains(message))
        {
            parameters.Add(message);
        }
        GameState.SetStringArray("StageParameters", parameters.ToArray());
    }
}
