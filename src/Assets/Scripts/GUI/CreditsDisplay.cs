/*
 * Plays a timed credits sequence. After the delay runs out, the Name text fades in. Then one copy
 * of the Credit template per entry is stacked downward and faded in, with a pause after each. When
 * all entries are shown, the duration is counted down, everything fades out and the object is
 * destroyed. Update drives the stages through the showing, fadeIn, fadeInCredit and fadeOut flags,
 * which are set and cleared in that order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GUI {
public class CreditsDisplay : MonoBehaviour {

	public List<string> credits;
	public float delay;
	public float fadeInTime;
	public float fadeOutTime;
	public float duration;
	public float distanceBetweenNames;
	public float timeBetweenNames;
	public float creditFadeInTime;

	/// <summary>
	/// fadeStep is the alpha change per second for the current whole-display fade: 1 divided by
	/// that fade's time.
	/// </summary>
	private bool showing = false, fadeIn = false, fadeOut = false, fadeInCredit = false;
	private float fadeStep;
	private TextMesh name;
	private Transform creditsHolder, creditMatrix;
	private float timeBetweenNamesCounter = 0,
					creditFadeInTimeCounter = 0, 
					creditFadeInStep;


	void Start () {
		name = transform.Find("Name").GetComponent<TextMesh>();
		
		creditMatrix = transform.Find("Credit");
		creditsHolder = transform.Find("CreditsHolder");
		
		creditsHolder.position = creditMatrix.position;
		
		name.color = new Color(name.color.r, name.color.g, name.color.b, 0);
		
		// The template is made transparent, so every copy made from it starts invisible and fades
		// in from zero.
		creditMatrix.GetComponent<TextMesh>().color = new Color(creditMatrix.GetComponent<TextMesh>().color.r,
									creditMatrix.GetComponent<TextMesh>().color.g,
									creditMatrix.GetComponent<TextMesh>().color.b, 0);
	}

	void Update () {
		delay -= Time.deltaTime;
		
		if (delay <= 0 && !showing)
			show();
		
		if (fadeIn)
			fadeInStep();
		
		if (showing && !fadeIn && !fadeOut) {
			// creditsHolder's child count is the number of credits shown so far. Waiting for
			// fadeInCredit to clear lets the last entry finish fading before the duration starts
			// counting.
			if (creditsHolder.childCount >= credits.Count && !fadeInCredit) {
				duration -= Time.deltaTime;
				if (duration <= 0) {
					fadeStep = 1/fadeOutTime;
					fadeOut = true;
				}
			} else {
				showCredits();
			}
		}

		if (fadeOut)
			fadeOutStep();
		
	}
	
	/// <summary>
	/// Each call advances one of three states: spawn the next credit, fade the newest one in, or
	/// count down the pause before the next spawn.
	/// </summary>
	void showCredits() {
		if (timeBetweenNamesCounter <= 0 && !fadeInCredit) {
			GameObject credit = (GameObject)Object.Instantiate(creditMatrix.gameObject, creditMatrix.position, creditMatrix.rotation);
			// The child count before parenting doubles as the index of the next entry and its row.
			credit.GetComponent<TextMesh>().text = (string)credits[creditsHolder.childCount];
			// Each row sits lower by the row index times the spacing. For example, with a spacing
			// of 0.5 the third entry (index 2) sits 1.0 below the template.
			credit.transform.position = new Vector3(credit.transform.position.x,
									credit.transform.position.y - (distanceBetweenNames*creditsHolder.childCount),
									credit.transform.position.z);
			
			credit.transform.parent = creditsHolder;

			creditFadeInTimeCounter = creditFadeInTime;
			creditFadeInStep = 1/creditFadeInTime;
			fadeInCredit = true;
		} else if (fadeInCredit) {
			creditFadeInTimeCounter -= Time.deltaTime;

			// The newest credit is the last child, because each one is parented to the holder as
			// it spawns.
			TextMesh credit = creditsHolder.GetChild(creditsHolder.childCount-1).GetComponent<TextMesh>();
			credit.color = new Color(credit.color.r, credit.color.g, credit.color.b, credit.color.a + creditFadeInStep*Time.deltaTime);
			
			// The fade ends on full alpha or on its timer, whichever comes first. Then the pause
			// before the next name starts.
			if (credit.color.a >= 1 ||creditFadeInTimeCounter <= 0) {
				credit.color = new Color(credit.color.r, credit.color.g, credit.color.b, 1);
				fadeInCredit = false;
				timeBetweenNamesCounter = timeBetweenNames;
			}
		} else {
			timeBetweenNamesCounter -= Time.deltaTime; 
		}
	}
	
	void show() {
		showing = true;
		fadeIn = true;
		fadeStep = 1 / fadeInTime;
	}
	
	void fadeInStep() {
		// fadeInTime itself is used as the countdown, so the field is consumed by the fade.
		fadeInTime -= Time.deltaTime;

		name.color = new Color(name.color.r, name.color.g, name.color.b, name.color.a + fadeStep*Time.deltaTime);
		
		if (name.color.a >= 1 ||fadeInTime <= 0) {
			name.color = new Color(name.color.r, name.color.g, name.color.b, 1);
			fadeIn = false;
			timeBetweenNamesCounter = timeBetweenNames;
		}
		
	}
	
	void fadeOutStep() {
		fadeOutTime -= Time.deltaTime;

		// Every spawned credit fades at the same rate as the name, so all of them reach zero
		// together.
		foreach (TextMesh text in creditsHolder.GetComponentsInChildren<TextMesh>()) {
			text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - fadeStep*Time.deltaTime);
		}

		name.color = new Color(name.color.r, name.color.g, name.color.b, name.color.a - fadeStep*Time.deltaTime);

		if (name.color.a <= 0 || fadeOutTime <= 0) {
			name.color = new Color(name.color.r, name.color.g, name.color.b, 0);
			fadeOut = false;
			showing = false;
			
			// Destroying the object ends the sequence, so it plays once per instance.
			Destroy(this.gameObject);
		}
	}
}
}
