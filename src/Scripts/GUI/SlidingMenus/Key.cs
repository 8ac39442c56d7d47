using UnityEngine;

namespace GUI 
{
	/// <summary>
	/// Key.
	/// </summary>
	public class Key : MonoBehaviour
	{
		#region MEMBERS

		/// <summary>
		/// The left key object.
		/// </summary>
		public Key leftSlot;
		/// <summary>
		/// The right key object.
		/// </summary>
		public Key rightSlot;
		/// <summary>
		/// The up key object.
		/// </summary>
		public Key upSlot;
		/// <summary>
		/// The down key object.
		/// </summary>
		public Key downSlot;
		/// <summary>
		/// The action key object.
		/// </summary>
		public bool actionKey;

		/// <summary>
		/// The selected bool.
		/// </summary>
		public bool selected;

		/// <summary>
		/// The root game object.
		/// </summary>
		private GameObject root;
		/// <summary>
		/// The last slot.
		/// </summary>
		private Key lastSlot;
		/// <summary>
		/// The cursor over bool.
		/// </summary>
		private bool cursorOver;
		#endregion

		#region METHOD

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			root = GameObject.Find("Root");
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			lastSlot = null;
			if(selected && transform.lossyScale != Vector3.zero && cursorOver == false)
			{
				root.BroadcastMessage("OnKeySelected", this, SendMessageOptions.DontRequireReceiver);
				cursorOver = true;
			}
		}

		/// <summary>
		/// Choose the specified last slot.
		/// </summary>
		/// <param name="lastSlot">Last slot.</param>
		public void choose(Key lastSlot)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Letters_Move", this.gameObject);
			selected = true;
			this.lastSlot = lastSlot;
			root.BroadcastMessage("OnKeySelected", this, SendMessageOptions.DontRequireReceiver);
			cursorOver = true;
		}

		/// <summary>
		/// Called when the selection button is pressed; types the key's character
		/// or triggers the action key.
		/// </summary>
		void OnConfirm()
		{
			if(!actionKey && selected && root != null)
			{
				root.GetComponent<MelteLor.SFXManager>().playSound("Letters_Selection", this.gameObject);
				root.BroadcastMessage("OnKeyActivated", GetComponent<TextMesh>().text);
			}else if(selected && root != null)
			{
				root.BroadcastMessage("OnKeyAction");
			}
		}

		/// <summary>
		/// Chooses the key on the up.
		/// </summary>
		void OnUp()
		{
			if(selected && upSlot != null && lastSlot == null)
			{
				selected = false;
				upSlot.choose(this);
			}
		}

		/// <summary>
		/// Chooses the key on the down.
		/// </summary>
		void OnDown()
		{
			if(selected && downSlot != null  && lastSlot == null)
			{
				selected = false;
				downSlot.choose(this);
			}
		}

		/// <summary>
		/// Chooses the key on the Right.
		/// </summary>
		void OnRight()
		{
			if(selected && rightSlot != null  && lastSlot == null)
			{
				selected = false;
				rightSlot.choose(this);
			}
		}

		/// <summary>
		/// Chooses the key on the left.
		/// </summary>
		void OnLeft()
		{
			if(selected && leftSlot != null && lastSlot == null)
			{
				selected = false;
				leftSlot.choose(this);
			}
		}
		#endregion
	}
}
