/*
 * Shows a knight HP bar and a number through BC-prefixed methods that other code calls.
 * BCSetMaxPower has to run before BCUpdateKnightsHP, because the bar width divides by the stored
 * maximum.
 */
using UnityEngine;
using Platforms = MelteLor.Platforms;

public class KingKnightGUI : MonoBehaviour 
{
	GameObject powerPoint;
	float pointOriginalSize;
	int maxHP;

	void Awake()
	{
		powerPoint = transform.Find("KnightsHP/Bar").gameObject;
		// World-space width of the bar sprite at its starting scale, read in Awake before any
		// rescaling and used to turn the start-to-end distance into a scale factor.
		pointOriginalSize = powerPoint.GetComponent<SpriteRenderer>().bounds.size.x;
	}

	void Start () 
	{
	
	}

	public void BCSetMaxPower(int maxHP)
	{	
		this.maxHP = maxHP;
	}

	public void BCUpdateKnightsHP(int HP)
	{
		transform.Find("KnightsHP").gameObject.SetActive(true);
		populateBar(powerPoint, pointOriginalSize, HP, maxHP, transform.Find("KnightsHP").gameObject);
	}

	public void BCUpdateNumKnights(int num)
	{
		transform.Find("Level/LevelValue").GetComponent<TextMesh>().text = num.ToString();
	}

	void populateBar(GameObject barPoint, float barPointSize, int barValue, int maxValue, GameObject barParent)
	{
		float startBarPosition = barParent.transform.Find("Start/Point").transform.position.x;
		float endBarPosition = barParent.transform.Find("End/Point").transform.position.x;
		float distanceStartEnd = endBarPosition - startBarPosition;

		// The scale fills the Start-to-End distance in proportion to HP. With points 2 units
		// apart, a sprite 0.5 wide and HP 5 of 10, the result is 2 / 0.5 * 0.5 = 2.
		float newScaleX = (distanceStartEnd) / barPointSize * ((float)barValue / (float)maxValue);
		// Each update also pins the bar at a fixed local offset.
		barPoint.transform.localPosition = new Vector3(0.005f, 0, 0.05f);
		barPoint.transform.localScale = new Vector3(newScaleX, barPoint.transform.localScale.y, 1);
	}
}
