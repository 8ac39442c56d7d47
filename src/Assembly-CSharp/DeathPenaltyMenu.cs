/*
 * On start, turns the header matching the stored difficulty opaque white: 0 for Easy, 1 for
 * Medium, 2 for Hard; any other value changes nothing.
 */
using MelteLor;
using UnityEngine;

public class DeathPenaltyMenu : MonoBehaviour
{
	private void Start()
	{
		int @int;
		@int = GameState.GetInt("CurrentDifficulty");
		if (@int == 0)
		{
			TextMesh component = base.transform.Find("Header/Easy").GetComponent<TextMesh>();
			// The other headers keep their scene colors.
			component.color = new Color(1f, 1f, 1f, 1f);
			return;
		}
		else if (@int == 1)
		{
			TextMesh component2 = base.transform.Find("Header/Medium").GetComponent<TextMesh>();
			component2.color = new Color(1f, 1f, 1f, 1f);
			return;
		}
		else if (@int != 2)
		{
			return;
		}
		TextMesh component3 = base.transform.Find("Header/Hard").GetComponent<TextMesh>();
		component3.color = new Color(1f, 1f, 1f, 1f);
	}

	private void Update()
	{
		return;
	}
}
