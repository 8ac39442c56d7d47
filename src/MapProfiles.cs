/*
 * Shows or hides this object's text children and sets their character size from the "language"
 * string in MelteLor.GameState when ObjectLocalized is invoked. Children whose names contain "_RU"
 * hold the Russian text, and the remaining text children are the default ones. A default child
 * with a TextOutline gets the title size, and one without gets the value size.
 */
using UnityEngine;

public class MapProfiles : MonoBehaviour
{
	 public float originalTitleFontSize = 0.06f;
	 public float originalValueFontSize = 0.045f;
	 public float JPKR_TitleFontSize = 0.045f;
	 public float JPKR_ValueFontSize = 0.035f;
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	void ObjectLocalized ()
	{
		// Russian only switches visibility and leaves character sizes as they are.
		if(MelteLor.GameState.GetString("language") == "ru_RU")
		{
			foreach(Transform child in transform)
			{
				if(child.GetComponent<TextMesh>() != null)
				{
					if(child.name.Contains("_RU"))
					{
						child.gameObject.SetActive(true);
					}
					else
					{
						child.gameObject.SetActive(false);
					}
				}
			}
		}
		else if(MelteLor.GameState.GetString("language") == "jp_JP" || MelteLor.GameState.GetString("language") == "kr_KR")
		{
			foreach(Transform child in transform)
			{
				if(child.name.Contains("_RU"))
				{
					child.gameObject.SetActive(false);
				}
				else
				{
					child.gameObject.SetActive(true);
				}

				if(child.GetComponent<TextMesh>() != null && !child.name.Contains("_RU"))
				{
					if(child.GetComponent<TextOutline>() != null)
					{
						child.GetComponent<TextMesh>().characterSize = JPKR_TitleFontSize;
					}
					else
					{
						child.GetComponent<TextMesh>().characterSize = JPKR_ValueFontSize;
					}
				}
			}
		}
		else
		{
			foreach(Transform child in transform)
			{
				if(child.GetComponent<TextMesh>() != null)
				{
					if(child.name.Contains("_RU"))
					{
						child.gameObject.SetActive(false);
					}
					else
					{
						child.gameObject.SetActive(true);

						if(child.GetComponent<TextOutline>() != null)
						{
							child.GetComponent<TextMesh>().characterSize = originalTitleFontSize;
						}
						else
						{
							child.GetComponent<TextMesh>().characterSize = originalValueFontSize;
						}
					}
				}
			}
		}

	}
}
