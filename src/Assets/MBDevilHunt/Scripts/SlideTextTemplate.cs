using UnityEngine;

public class SlideTextTemplate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTextInAnimationEvent(){

		Transform slideText = this.gameObject.transform.parent;
		Transform slideTime = slideText.parent;

		slideTime.SendMessage("canSkip"); //notifies the SlideShowController that the slideShow can be skipped
		this.SendMessage ("OnStartTextAnimation",SendMessageOptions.DontRequireReceiver); //notifies the TextHolder that it has to start the text written effect. This message has to be sent by all text holders
	}
}
