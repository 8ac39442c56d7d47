/*
 * Shows a boss portrait and health bar. The panel stays hidden at zero scale until BCShowBossGUI.
 * BCBossHPUpdate tracks the current HP and the largest HP seen, and redraws the bar only while the
 * panel is visible. populateBar stretches the bar sprite across the HP fraction of the
 * Start-to-End span.
 */
using UnityEngine;

namespace GUI {
public class BossGUI : MonoBehaviour {

	public GameObject barMiddle;
	public Sprite face;
	public int HPBarSize = 1;

	int maxHP, currentHP;
	GameObject hpPoint;
	float hpPointOriginalSize;

	void Awake () {
		hpPoint = transform.Find("HPBar/Bar").gameObject;
		// This width is measured before the next lines shrink the object to zero scale.
		// World-space bounds of a zero-scaled sprite would have zero width.
		hpPointOriginalSize = hpPoint.GetComponent<SpriteRenderer>().bounds.size.x;
		transform.Find("BossPortrait/Face").GetComponent<SpriteRenderer>().sprite = face;
		transform.localScale = Vector3.zero;
	}


	void BCShowBossGUI( ) {
		transform.localScale = new Vector3(1, 1, 1);
		populateBar(hpPoint, hpPointOriginalSize, currentHP, maxHP, HPBarSize, transform.Find("HPBar").gameObject);
	}
	
	void BCHideBossGUI ( ) {
		transform.localScale = new Vector3(0, 0, 0);
	}
	
	void BCBossHPUpdate(int newHP) {
		// The largest value ever received becomes the maximum. The first update fills the bar, and
		// later lower values shrink it.
		if (newHP > maxHP)
			maxHP = newHP;
		currentHP = newHP;
		if (transform.localScale.x > 0 && transform.localScale.y > 0 && transform.localScale.z > 0)
			populateBar(hpPoint, hpPointOriginalSize, currentHP, maxHP, HPBarSize, transform.Find("HPBar").gameObject);
	}
	void populateBar(GameObject barPoint, float barPointSize, int barValue, int maxValue, int barSize, GameObject barParent) {

		float barStart = barParent.transform.Find("Start/Point").transform.position.x;
		float barEnd = barParent.transform.Find("End/Point").transform.position.x;
		// The scale factor is how many unscaled bar widths fit between the markers, times the HP
		// fraction. Example: markers 4 apart, a bar 0.5 wide and 30 of 60 HP give 8 * 0.5 = 4.
		float size = ((barEnd-barStart) / barPointSize) * ((float)barValue/(float)maxValue);

		barPoint.transform.localScale = new Vector3( (size), 1, 1);
	}
}
}
