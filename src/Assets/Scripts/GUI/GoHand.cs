/*
 * Shows an arrow or a hand for each of the four directions. OnSetGoHands takes eight bools: the
 * first four turn each direction on, and the next four pick the hand instead of the arrow.
 */
using UnityEngine;

namespace GUI {
public class GoHand : MonoBehaviour {

	GameObject UpHand, DownHand, LeftHand, RightHand;
	GameObject UpArrow, DownArrow, LeftArrow, RightArrow;

	void Awake () {
		UpHand = 	transform.Find("GoHand_Up").gameObject;
		DownHand = 	transform.Find("GoHand_Down").gameObject;
		LeftHand = 	transform.Find("GoHand_Left").gameObject;
		RightHand = transform.Find("GoHand_Right").gameObject;

		UpArrow =	transform.Find("GoArrow_Up").gameObject;
		DownArrow = transform.Find("GoArrow_Down").gameObject;
		LeftArrow = transform.Find("GoArrow_Left").gameObject;
		RightArrow =transform.Find("GoArrow_Right").gameObject;

	}
	
	void Update () {

	}
	
	/// <summary>
	/// For each direction, the arrow shows when the direction is on and its hand flag is off, and
	/// the hand shows when both are on. A direction that is off hides both. The array needs at
	/// least eight boxed bools.
	/// </summary>
	void OnSetGoHands(object[] parameters) {
		UpArrow.SetActive((bool)parameters[0] && !(bool)parameters[4]);
		DownArrow.SetActive((bool)parameters[1] && !(bool)parameters[5]);
		LeftArrow.SetActive((bool)parameters[2] && !(bool)parameters[6]);
		RightArrow.SetActive((bool)parameters[3] && !(bool)parameters[7]);

		UpHand.SetActive((bool)parameters[0] && (bool)parameters[4]);
		DownHand.SetActive((bool)parameters[1] && (bool)parameters[5]);
		LeftHand.SetActive((bool)parameters[2] && (bool)parameters[6]);
		RightHand.SetActive((bool)parameters[3] && (bool)parameters[7]);
	}

}
}
