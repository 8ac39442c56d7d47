/*
 * Holds one shop row's state, filled in by Shop before Start, and shows it: Update maps the sold,
 * equipped and level values onto Animator booleans and level dots every frame, and updateUpgrade
 * writes the texts for the current level. Rows with a non-empty pricePerLevel are upgradable;
 * Start builds one dot per level for them, and Update keeps replacing price with the unscaled cost
 * of the next level, which Shop scales by costRatio.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelteLor;
using UnityEngine;

namespace GUI {
	public class ShopItem : MonoBehaviour {

		public const float SPACE_BETWEEN_LEVEL_TOKENS = 0.05f;

		public int price;
		public bool canBuyMultiples;
		public int maxAvailable = 1;
		public int numBought;
		public List<int> pricePerLevel;
		public List<string> descriptionPerLevel;
		public List<string> currentDescriptionPerLevel;
		public int unlockedLevels;
		public Sprite unlockedLevelSprite;
		public Sprite lockedLevelSprite;
		public float costRatio;
		public bool sold;
		public bool equipped;
		public int indexOfOriginalInvetory;

		/// <summary>
		/// True until the first updateUpgrade, called from Start, so the initial texts are written
		/// without resetting their TextBoxes.
		/// </summary>
		private bool setup = true;

		private void Start() {
			if (pricePerLevel.Count > 0) {
				float positionOffsetToCenter = 0f;
				for (int i = 0; i < pricePerLevel.Count; i++) {
					GameObject upgradeLevel = new GameObject("Dot");
					upgradeLevel.transform.parent = transform.Find("Icon/UpgradeLevels");
					upgradeLevel.AddComponent<SpriteRenderer>().sprite = lockedLevelSprite;
					// Dots are spaced by sprite width plus SPACE_BETWEEN_LEVEL_TOKENS; three dots
					// of width 0.2 sit at 0, 0.25 and 0.5.
					upgradeLevel.transform.localPosition = Vector3.zero + new Vector3((lockedLevelSprite.bounds.size.x + SPACE_BETWEEN_LEVEL_TOKENS) * i, 0, -0.05f);
					upgradeLevel.layer = gameObject.layer;
					positionOffsetToCenter = (lockedLevelSprite.bounds.size.x + SPACE_BETWEEN_LEVEL_TOKENS) * i;
				}
				// The offset ends as the distance from first to last dot, so shifting the
				// container left by half of it centres the dots; 0.5 gives a shift of 0.25.
				transform.Find("Icon/UpgradeLevels").localPosition -= new Vector3(positionOffsetToCenter / 2f, 0, 0);
				TextMesh nextLevelLabelMesh = transform.Find("NextLevelLabel").GetComponent<TextMesh>();
				// The current level is appended here, and updateUpgrade then replaces that number
				// with the next level.
				nextLevelLabelMesh.text = nextLevelLabelMesh.text + unlockedLevels + ":";
				GetComponent<Animator>().SetBool("Upgradable", true);
				updateUpgrade();
			}
		}

		private void Update() {
			transform.Find("Description").GetComponent<TextBox>().isAnimating = GetComponent<Animator>().GetBool("Selected");
			// Sold takes priority over SoldOut, and neither flag is cleared here once set.
			if (sold && !canBuyMultiples) {
				GetComponent<Animator>().SetBool("Sold", true);
			}
			else if (numBought >= maxAvailable) {
				GetComponent<Animator>().SetBool("SoldOut", true);
			}
			if (canBuyMultiples) {
				transform.Find("NumBought").GetComponent<TextMesh>().text = "x" + numBought;
			}
			if (equipped) {
				GetComponent<Animator>().SetBool("Equipped", true);
			}
			else {
				GetComponent<Animator>().SetBool("Equipped", false);
			}
			// Needs at least unlockedLevels dots, so unlockedLevels must not exceed
			// pricePerLevel.Count.
			for (int i = 0; i < unlockedLevels; i++) {
				transform.Find("Icon/UpgradeLevels").GetChild(i).GetComponent<SpriteRenderer>().sprite = unlockedLevelSprite;
			}
			if (unlockedLevels > 0 && unlockedLevels < pricePerLevel.Count) {
				GetComponent<Animator>().SetBool("Upgradable", true);
				transform.Find("NextLevelDescription").GetComponent<TextBox>().isAnimating = GetComponent<Animator>().GetBool("Selected");
				price = pricePerLevel[unlockedLevels];
			}
			else if (unlockedLevels >= pricePerLevel.Count && unlockedLevels > 0) {
				GetComponent<Animator>().SetBool("Upgradable", true);
				GetComponent<Animator>().SetBool("Upgraded", true);
			}
		}

		public void updateUpgrade() {
			// Index unlockedLevels - 1 requires a level of at least 1, as upgradable rows are
			// given.
			transform.Find("Description").GetComponent<TextMesh>().text = currentDescriptionPerLevel[unlockedLevels - 1];
			if (!setup) {
				transform.Find("Description").GetComponent<TextBox>().quickSubstring();
			}
			if (unlockedLevels < pricePerLevel.Count) {
				// Entry n - 1 describes the step to level n + 1.
				transform.Find("NextLevelDescription").GetComponent<TextMesh>().text = descriptionPerLevel[unlockedLevels - 1];
				if (!setup) {
					transform.Find("NextLevelDescription").GetComponent<TextBox>().reset();
				}
				// Takes the first run of digits in the label; Replace then swaps every occurrence
				// of it, so "Level 2:" becomes "Level 3:".
				string nextLevelNumber = Regex.Match(transform.Find("NextLevelLabel").GetComponent<TextMesh>().text, @"\d+").Value;
				transform.Find("NextLevelLabel").GetComponent<TextMesh>().text = transform.Find("NextLevelLabel").GetComponent<TextMesh>().text.Replace(nextLevelNumber, (unlockedLevels + 1).ToString());
				// Shows the scaled next-level cost, for example 200 at ratio 0.9 shows 180.
				transform.Find("Price").GetComponent<TextMesh>().text = Mathf.RoundToInt((pricePerLevel[unlockedLevels] * costRatio)).ToString();
			}
			setup = false;
		}
	}
}
