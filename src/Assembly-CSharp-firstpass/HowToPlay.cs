/*
 * Shows the how-to-play panel and refreshes the button labels under whichever object set it
 * activates. On PS4, Xbox One or Switch it uses the console objects when they are assigned, and
 * the PC objects otherwise. MenuBack hands focus back to lastMenu, tells the root and its
 * descendants that the panel has closed, and then destroys it.
 */
using UnityEngine;
using MelteLor;

public class HowToPlay : MonoBehaviour
{

	public GameObject lastMenu;
	private GameObject root;
	[SerializeField]
	private GameObject _pcObjects;
	[SerializeField]
	private GameObject _consoleObjects;

    // Use this for initialization
    void Start()
    {
		root = GameObject.Find("Root");
		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
		if ((Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne || Application.platform == RuntimePlatform.Switch) && _consoleObjects != null)
		{
			_consoleObjects.SetActive(true);
			_consoleObjects.SendMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
		}
		else if (_pcObjects != null)
		{
			_pcObjects.SetActive(true);
			// Each direct child gets its own message, because SendMessage does not reach deeper
			// descendants.
			for (int i = _pcObjects.transform.childCount, j = 0; j < i; j++)
			{
				_pcObjects.transform.GetChild(j).SendMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
			}
		}
    }

    // Update is called once per frame
    void Update()
    {

    }

    void MenuBack()
    {
		root.SendMessage("setFocus",lastMenu);
		lastMenu.SendMessage("reactivateLabels",SendMessageOptions.DontRequireReceiver);
		// The extra outOfHowToPlay message is sent only when returning straight to the root.
		if (lastMenu == root)
		{
			root.SendMessage("outOfHowToPlay",SendMessageOptions.DontRequireReceiver);
		}
		root.BroadcastMessage("HowToPlayClosed",SendMessageOptions.DontRequireReceiver);
        Destroy(gameObject);
    }
}
