using UnityEngine;

namespace GUI 
{
	/// <summary>
	/// Keyboard.
	/// </summary>
	public class Keyboard : MonoBehaviour
	{
		/// <summary>
		/// The max number char.
		/// </summary>
		public int maxNumChar;

		/// <summary>
		/// The root game object.
		/// </summary>
		private GameObject root;

		/// <summary>
		/// The text mesh.
		/// </summary>
		private TextMesh textMesh;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			root = GameObject.Find("Root");

			textMesh = transform.Find("TextBox").GetComponent<TextMesh>();

			BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
			transform.parent.Find("Labels").gameObject.SetActive(false);
		}

		/// <summary>
		/// Removes last char.
		/// </summary>
		void OnContextX()
		{
			if(textMesh.text.Length > 0)
			{
				textMesh.text = textMesh.text.Substring(0, (textMesh.text.Length - 1));
			}
		}

		/// <summary>
		/// Write the specified char.
		/// </summary>
		void OnKeyActivated(string keyValue)
		{
			if(textMesh.text.Length < maxNumChar)
			{
				textMesh.text += keyValue;
			}
		}

		/// <summary>
		/// Confirm the specified char.
		/// </summary>
		void OnKeyAction()
		{
			transform.parent.GetComponent<SaveSlots>().createSave(textMesh.text);

			root.GetComponent<MelteLor.SFXManager>().playSound("Letters_NameSelection", root);

			transform.parent.Find("Labels").gameObject.SetActive(true);
			root.SendMessage("setFocus", transform.parent.gameObject);
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Options the sub menu to close a keyboard.
		/// </summary>
		void OnCancel()
		{
			root.SendMessage("setFocus", transform.parent.gameObject);
			transform.parent.Find("Labels").gameObject.SetActive(true);
			Destroy(this.gameObject);
		}
	}
}
