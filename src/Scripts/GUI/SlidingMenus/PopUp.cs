using UnityEngine;

namespace GUI
{
	/// <summary>
	/// Pop up class to display text, image, sounds etc in a customized popup which has as much control as
	/// a regular monobehaviour.
	/// </summary>
	public class PopUp : MonoBehaviour
	{
        bool shouldShowSlideShow = true;

		/// <summary>
		/// The item game object.
		/// </summary>
		public Item item;

		/// <summary>
		/// The lore slide show game object.
		/// </summary>
		public GameObject loreSlideShow;
		
		/// <summary>
		/// The root game object.
		/// </summary>
		private GameObject root;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			root = GameObject.Find("Root");
			
			// get the item displayer from the data model and copy the required items to this popup
			GameObject itemDisplayer = (GameObject)Instantiate(item.itemDisplayer);
			GameObject icon = (GameObject)Instantiate(item.itemDisplayer.transform.Find("Icon").gameObject, transform.Find("Header/Icon").position, transform.Find("Header/Icon").rotation);
			
			transform.Find("Header/Title").GetComponent<TextMesh>().text = itemDisplayer.transform.Find("Title").GetComponent<TextMesh>().text;
			transform.Find("Header/Description").GetComponent<TextMesh>().text = itemDisplayer.transform.Find("Descriptions/1").GetComponent<TextMesh>().text;
			
			icon.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
			icon.transform.parent = transform.Find("Header/Icon");
			icon.layer = transform.Find("Header/Icon").gameObject.layer;
			
			Destroy(itemDisplayer);
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
		}
		
		/// <summary>
		/// Optionses the sub menu to close pop up.
		/// </summary>
		void OnCancel()
		{
			root.SendMessage("unpause");
			GameObject.Destroy(this.gameObject);
		}
		
		/// <summary>
		/// Begins the slideshow from the first slide (state).
		/// </summary>
		void OnConfirm()
		{
            if (shouldShowSlideShow)
            {
                // Instantiate the lore slideshow
                GameObject loreSlideShowInstance = (GameObject)Instantiate(loreSlideShow,
                                                                           transform.position + new Vector3(0.0f, 0.0f, -3.5f),
                                                                           transform.rotation);
                loreSlideShowInstance.transform.parent = root.transform;
                root.GetComponent<MelteLor.InputListener>().setFocus(loreSlideShowInstance);

                loreSlideShowInstance.GetComponent<SlideShow>().objectToReturn = root;
                loreSlideShowInstance.GetComponent<SlideShow>().startSlideShow();
                shouldShowSlideShow = false;
            }
		}
	
		/// <summary>
		/// Called by the slide show if it has reached it's last slide.
		/// </summary>
		void OnSlideShowLastSlideFinish()
		{
			// Close the lore popup
			hideLabels();
			GetComponent<Renderer>().enabled = false;
			foreach(Renderer rendererComponent in GetComponentsInChildren<Renderer>())
			{
				rendererComponent.enabled = false;
			}
		}
		
		/// <summary>
		/// Called by the slide show when the last slide has ended.
		/// </summary>
		void OnSlideShowFinish()
		{
            shouldShowSlideShow = true;
			root.SendMessage("unpause");
			Destroy(this.gameObject);
		}
		
		/// <summary>
		/// Hide pop up labels so that they are not shown on top of slide show etc.
		/// </summary>
		public void hideLabels()
		{
			transform.Find("Header/Labels").gameObject.SetActive(false);
            shouldShowSlideShow = false;
		}
	}
}
