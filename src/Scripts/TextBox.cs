using UnityEngine;

namespace GUI {
	// Types its TextMesh's text out while isAnimating (the shop item is selected); empty otherwise.
	public class TextBox : MonoBehaviour {

		public float timeBetweenCharacters;
		public bool isAnimating;

		private TextMesh textMesh;
		private string fullText = "";
		private float shownCharacters;

		private void Awake() {
			textMesh = GetComponent<TextMesh>();
		}

		private void Update() {
			if (textMesh.text != shownText()) {
				reset();
			}
			shownCharacters = isAnimating ? Mathf.Min(shownCharacters + Time.unscaledDeltaTime / timeBetweenCharacters, fullText.Length) : 0;
			textMesh.text = shownText();
		}

		// The text was changed: show all of it at once.
		public void quickSubstring() {
			fullText = textMesh.text;
			shownCharacters = fullText.Length;
		}

		// The text was changed: type it out from the start.
		public void reset() {
			fullText = textMesh.text;
			shownCharacters = 0;
		}

		private string shownText() {
			return fullText.Substring(0, (int)shownCharacters);
		}
	}
}
