/*
 * Relays its Animator's fade cycle: OnStageNameFadeOut fires the FadeOut trigger, and the
 * animation-end events broadcast the matching finish messages through the Root object found in
 * Start.
 */
using UnityEngine;

namespace GUI {
public class StageName : MonoBehaviour {

    private GameObject root;

	// Use this for initialization
	void Start () {
        root = GameObject.Find("Root");
	}
    
    void OnStageNameFadeOut()
    {
        GetComponent<Animator>().SetTrigger("FadeOut");
    }

    void OnStageNameFadeInAnimationEnd()
    {
        root.BroadcastMessage("OnStageNameFadeInFinish", SendMessageOptions.DontRequireReceiver);
    }

    void OnStageNameFadeOutAnimationEnd()
    {
        root.BroadcastMessage("OnStageNameFadeOutFinish", SendMessageOptions.DontRequireReceiver);
    }
}
}
