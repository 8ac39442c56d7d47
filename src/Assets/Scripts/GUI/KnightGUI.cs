/*
 * Drives the knight's in-game HUD: health and magic bars, lives, coins, the equipped weapon,
 * squire and potion icons, the squire's power and level, the god-mode tint and a co-op hint text.
 * Awake reads starting values from MelteLor.GameState, builds the bars and then applies artifact
 * upgrades that may enlarge them. After that, the HUD changes only when "BC…" messages arrive.
 * BCUpdateInventories turns each inventory name into one of those message names. Bars are drawn by
 * stretching sprites between child "Start/Point" and "End/Point" markers, and the separator
 * between the HP and WP bars is rescaled after every bar change.
 */
using UnityEngine;
using System.Collections.Generic;
using GryphonKnight;

namespace GUI
{
    public class KnightGUI : MonoBehaviour
    {
        #region Unity API Functions
        /// <summary>
        /// The order matters: the bar points and text colours must be cached before the first
        /// BCHPUpdate/BCWPUpdate use them. maxHP and maxWP start at 0, so the first positive value
        /// builds each bar. BCCheckUpgrades runs after the starting values because it may raise the
        /// maxima and rebuild the bars again.
        /// </summary>
        private void Awake()
        {
            GameObject inputRoot = GameObject.FindGameObjectWithTag("InputRoot");
            _coopActivator = inputRoot.GetComponent<CoopActivator>();

            hpPoint = transform.Find(HEALTH_BAR_PATH).gameObject;
            wpPoint = transform.Find(MAGIC_BAR_PATH).gameObject;
            powerPoint = transform.Find(SQUIRE_POWERBAR_PATH).gameObject;
            // The original magic text colours are captured here so BCWPUpdate can restore them
            // when WP goes back above zero after the negative-value blink.
            wpOriginalFontColor = transform.Find(MAGIC_BAR).Find(MAGIC_VALUE).GetComponent<TextMesh>().color;
            wpOriginalOutlineColor = transform.Find(MAGIC_BAR).Find(MAGIC_VALUE).GetComponent<TextOutline>().outlineColor;
            weaponSymbolPivot = transform.Find(WEAPON_PORTRAIT).gameObject;
            BCHPUpdate(MelteLor.GameState.GetInt("startingHP"));
            BCWPUpdate(MelteLor.GameState.GetInt("startingWP"));
            BCExtraLifeUpdate(MelteLor.GameState.GetInt("ExtraLifes"));
            BCMoneyUpdate(MelteLor.GameState.GetInt("permanentMoney"));
            BCUpdateInventories();
            BCCheckUpgrades();
            // Starting the counter at the full duration makes Update begin the co-op text
            // countdown as soon as the HUD exists.
            coopTextDurationCounter = coopTextDuration;

            DefinePlatformObjects();
        }

        void Update()
        {
            // The countdown stops once the counter reaches zero or below, so the fade-out flag is
            // set only once per countdown. BCCoopOut re-arms it.
            if (coopTextDurationCounter > 0)
            {
                if (coopTextShouldAnimate)
                {
                    coopTextDurationCounter -= Time.deltaTime;
                    if (coopTextDurationCounter <= 0)
                    {
                        GetComponent<Animator>().SetBool("CoopTextFadeOut", true);
                    }
                }
            }
        }
        #endregion

        #region Broadcast Functions
        /// <summary>
        /// For each inventory this sends a message named "BC" + inventory name + "Update" to this
        /// object, for example "BCWeaponUpdate" for an inventory named Weapon. Each inventory name
        /// therefore needs a matching receiver on this object.
        /// </summary>
        void BCUpdateInventories()
        {
            foreach (Inventory inventory in inventories)
            {
                if (MelteLor.GameState.HasKey("equiped" + inventory.name))
                {
                    // The saved "equiped<name>" value is used as an index into existingItems. It
                    // is also copied onto the item's Item.index, which BCConsumableUpdate later
                    // uses to build its quantity key.
                    GameObject item = inventory.existingItems[MelteLor.GameState.GetInt("equiped" + inventory.name)].gameObject;
                    item.GetComponent<Item>().index = MelteLor.GameState.GetInt("equiped" + inventory.name);
                    SendMessage("BC" + inventory.name+ "Update", item);
                }
                else
                {
                    // A fresh empty GameObject has no Item component. The weapon and consumable
                    // handlers treat that as nothing equipped.
                    SendMessage("BC" + inventory.name + "Update", new GameObject());
                }
            }
        }

        /// <summary>
        /// The bar is rebuilt only when the new HP is above the largest value seen so far, so maxHP
        /// never shrinks. For example, with maxHP 10, an update to 12 rebuilds the bar at HPBarSize
        /// and fills it 12/12, while a later update to 6 fills it 6/12.
        /// </summary>
        void BCHPUpdate(int newHP)
        {
            if(newHP > maxHP)
            {
                maxHP = newHP;
                createBar(MelteLor.GameState.GetInt("HPBarSize"), transform.Find(HEALTH_BAR).gameObject);
            }
            currentHP = newHP;

            populateBar(hpPoint, currentHP, maxHP, transform.Find(HEALTH_BAR).gameObject);
            scaleSeparator();
        }

        void BCKnightTookDamage()
        {
            GetComponent<Animator>().SetTrigger("KnightHurt");
        }

        /// <summary>
        /// Works like BCHPUpdate for magic. The only difference is how the display handles zero or
        /// negative WP.
        /// </summary>
        void BCWPUpdate(int newWP)
        {
            if (newWP > maxWP)
            {
                maxWP = newWP;
                createBar(MelteLor.GameState.GetInt("WPBarSize"), transform.Find(MAGIC_BAR).gameObject);
            }

            currentWP = newWP;
            GameObject mpValueText = transform.Find(MAGIC_BAR).Find(MAGIC_VALUE).gameObject;
            // The text shows the absolute value before clamping, so newWP -3 reads "3" in the
            // negative colours, while the bar below is drawn at 0.
            mpValueText.GetComponent<TextMesh>().text = (Mathf.Abs(currentWP)).ToString();
            if (currentWP <= 0)
            {
                currentWP = 0;
                // The IsInvoking guard starts the blink only once, however many non-positive
                // updates arrive. The renderer list it glows is captured at that moment.
                if (!IsInvoking("blinkWPBar"))
                {
                    mpValueText.GetComponent<TextMesh>().color = WPNegativeFontColor;
                    mpValueText.GetComponent<TextOutline>().outlineColor = WPNegativeOutlineColor;
                    wpRenderers = new List<Renderer>(transform.Find(MAGIC_BAR).GetComponentsInChildren<SpriteRenderer>());
                    InvokeRepeating("blinkWPBar", 0, WPBlinkRate);
                }
            }
            else if(currentWP > 0 && IsInvoking("blinkWPBar"))
            {
                mpValueText.GetComponent<TextOutline>().outlineColor = wpOriginalOutlineColor;
                mpValueText.GetComponent<TextMesh>().color = wpOriginalFontColor;
                CancelInvoke("blinkWPBar");
            }
            populateBar(wpPoint, currentWP, maxWP, transform.Find(MAGIC_BAR).gameObject);
            scaleSeparator();
        }

        void BCWeaponUpdate(GameObject weapon)
        {
            // The previous icon clone is always removed first, so a null or item-less weapon
            // leaves the portrait empty.
            if (currentWeapon != null)
            {
                Destroy(currentWeapon);
            }
            
            if ((weapon != null) && (weapon.GetComponent<Item>() != null))
            {
                // Only the weapon's "Icon" child is cloned, placed at the portrait pivot and
                // parented to it so it follows the HUD.
                currentWeapon = (GameObject)Instantiate(weapon.transform.Find(ICON_CHILD).gameObject, weaponSymbolPivot.transform.position, weaponSymbolPivot.transform.rotation);
                currentWeapon.SetActive(true);
                currentWeapon.transform.parent = weaponSymbolPivot.transform;
                // Only the clone's root object takes the pivot's layer; its children keep their
                // own layers.
                currentWeapon.layer = weaponSymbolPivot.layer;
            }
        }

        void BCExtraLifeUpdate(int extraLifes)
        {
            // The lives counter is shown only when CurrentDifficulty is above 0, but its text is
            // updated either way.
            if (MelteLor.GameState.GetInt("CurrentDifficulty") > 0)
            {
                transform.Find(LIVES_COUNT).gameObject.SetActive(true);
            }
            else
            {
                transform.Find(LIVES_COUNT).gameObject.SetActive(false);
            }
            transform.Find(LIVES_COUNT).gameObject.GetComponent<TextMesh>().text = "x" + extraLifes;
        }

        void BCMoneyUpdate(int money)
        {
            transform.Find(COIN_VALUE).gameObject.GetComponent<TextMesh>().text = money.ToString();
        }

        /// <summary>
        /// Joining co-op cuts the countdown to zero and fades the hint text at once. Leaving
        /// restores the full duration, so Update counts down again.
        /// </summary>
        void BCCoopIn()
        {
            if(coopTextShouldAnimate)
            {
                coopTextDurationCounter = 0;
                GetComponent<Animator>().SetBool("CoopTextFadeOut", true);
            }
        }

        void BCCoopOut()
        {
            if (coopTextShouldAnimate)
            {
                coopTextDurationCounter = coopTextDuration;
                GetComponent<Animator>().SetBool("CoopTextFadeOut", false);
            }
        }
        #endregion

        #region Initialization
        void DefinePlatformObjects()
        {
            // Console objects are used only on the three listed platforms and only when assigned.
            // Otherwise, including on a console with no console objects, the PC branch runs if PC
            // objects exist.
            if ((Application.platform == RuntimePlatform.XboxOne
                 || Application.platform == RuntimePlatform.PS4
                 || Application.platform == RuntimePlatform.Switch)
                && _consoleObjects != null)
            {
                _consoleObjects.SetActive(true);
                _consoleObjects.SendMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
            }
            else if (_pcObjects != null)
            {
                _pcObjects.SetActive(true);
                int children = _pcObjects.transform.childCount;
                // SendMessage reaches only the components on the object it is called on, so each
                // direct child of the PC group is messaged separately.
                for (int i = 0; i < children; i++)
                {
                    _pcObjects.transform.GetChild(i).SendMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// Returns null when no squire has been saved. Otherwise it takes the first inventory named
        /// "Squire" and indexes its existingItems with the saved id.
        /// </summary>
        GameObject GetCurrentSquireFromInventory()
        {
            if(!MelteLor.GameState.HasKey("equipedSquire"))
            {
                return null;
            }

            Inventory currentSquireInventory = null;
            foreach (Inventory inventory in inventories)
            {
                if (inventory.name != "Squire")
                {
                    continue;
                }
                currentSquireInventory = inventory;
                break;
            }

            int squireItemId = MelteLor.GameState.GetInt("equipedSquire");
            return currentSquireInventory.existingItems[squireItemId].gameObject;
        }

        /// <summary>
        /// The incoming GameObject is always replaced. In co-op, the co-op avatar prefab's UI
        /// sprite is used; otherwise the squire saved in GameState is used. Having no squire, or no
        /// icon, clears the squire display.
        /// </summary>
        void BCSquireUpdate(GameObject squireGameObject)
        {
            Sprite squireIcon = null;
            if (_coopActivator.CoopEnabled)
            {
                squireGameObject = _coopActivator.CoopAvatarPrefab;
                squireIcon = squireGameObject.GetComponent<CoopAvatar>().UiSprite;
            }
            else
            {
                squireGameObject = GetCurrentSquireFromInventory();
                if(squireGameObject == null)
                {
                    ClearSquire();
                    return;
                }
                squireIcon = squireGameObject.GetComponent<Item>().itemDisplayer.transform.Find(ICON_CHILD).GetComponent<SpriteRenderer>().sprite;
            }

            if (squireIcon == null)
            {
                ClearSquire();
                return;
            }

            SpriteRenderer squireSpriteRenderer = transform.Find(SQUIRE_ICON_CHILD).GetComponent<SpriteRenderer>();

            //Set the sprite
            transform.Find(SQUIRE_ICON).gameObject.SetActive(true);
            squireSpriteRenderer.sprite = squireIcon;
            // The scale is reset to 1 so the icon appears at its native size.
            squireSpriteRenderer.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Passing null makes the power bar show 0 of 1 (empty) and sets the level to 0.
        /// </summary>
        void ClearSquire()
        {
            transform.Find(SQUIRE_ICON_CHILD).GetComponent<SpriteRenderer>().sprite = null;
            BCSquirePowerUpdate(null);
            BCSquireLevelUpdate(null);
        }

        void BCSquirePowerUpdate(Squire squire)
        {
            transform.Find(SQUIRE_POWERBAR).gameObject.SetActive(true);

            int totalPowerNeeded = squire != null ? squire.totalPowerNeededToUpgrade : 1;
            int relativePower = squire != null ? squire.relativePower : 0;
            // A squire needing 0 power is drawn as a full bar (1 of 1), which also avoids dividing
            // by zero in populateBar.
            if (totalPowerNeeded == 0)
            {
                totalPowerNeeded = 1;
                relativePower = 1;
            }
            populateBar(powerPoint, relativePower, totalPowerNeeded, transform.Find(SQUIRE_POWERBAR).gameObject);
        }

        void BCSquireLevelUpdate(Squire squire)
        {
            int squireLevel = squire != null ? squire.level : 0;
            // Texts and the level-up animation change only when the level differs from the text on
            // screen. For example, going from "" to "0" triggers it, but clearing a squire already
            // at 0 does not.
            if (squireLevel.ToString() != transform.Find(SQUIRE_LEVEL_CHILD).GetComponent<TextMesh>().text)
            {
                transform.Find(SQUIRE_LEVEL_CHILD).GetComponent<TextMesh>().text = squireLevel.ToString();
                transform.Find(SQUIRE_LEVEL_ANIM_CHILD).GetComponent<TextMesh>().text = squireLevel.ToString();
                GetComponent<Animator>().SetTrigger("SquireLevelUp");
            }
        }

        void BCConsumableUpdate(GameObject potion)
        {
            Sprite potionIcon = null;
            int potionQuantity = 0;
            // An object with no Item, such as the empty object from BCUpdateInventories, leaves
            // the icon null and the count 0. Otherwise the count is read from
            // "Consumable<index>quantity".
            if (potion.GetComponent<Item>() != null)
            {
                potionIcon = potion.GetComponent<Item>().itemDisplayer.transform.Find(ICON_CHILD).GetComponent<SpriteRenderer>().sprite;
                potionQuantity = MelteLor.GameState.GetInt("Consumable" + potion.GetComponent<Item>().index + "quantity");
            }

            transform.Find(POTION_CHILD_VALUE).GetComponent<TextMesh>().text = potionQuantity.ToString();
            transform.Find(POTION_CHILD).GetComponent<SpriteRenderer>().sprite = potionIcon;
        }

        void BCGodModeToggle(bool godMode)
        {
            if (godMode)
            {
                transform.Find(FACE_CHILD).GetComponent<SpriteRenderer>().color = godModeColor;
            }
            else
            {
                transform.Find(FACE_CHILD).GetComponent<SpriteRenderer>().color = Color.white;
            }
        }

        /// <summary>
        /// For each upgrade index found in the saved "Artifact" array, a temporary copy of that
        /// artifact is made at its saved level (default 1). Its bar size is written to GameState
        /// before the HP/WP update, because the update reads that size when it rebuilds. The copy
        /// is then destroyed at once.
        /// </summary>
        void BCCheckUpgrades()
        {
            if(new List<int>(MelteLor.GameState.GetIntArray("Artifact")).Contains(HPUpgradeIndex))
            {
                GameObject awardedArtifact = Instantiate(artifacts.existingItems[HPUpgradeIndex].gameObject) as GameObject;
                awardedArtifact.GetComponent<HealthArtifact>().setItemLevel(MelteLor.GameState.GetInt("Artifact" + HPUpgradeIndex + "level", 1));
                MelteLor.GameState.SetInt("HPBarSize", awardedArtifact.GetComponent<HealthArtifact>().barSizetoUse);
                // The bar is resized only if HPtoUse is above the current maxHP, as BCHPUpdate
                // only grows the bar.
                BCHPUpdate(awardedArtifact.GetComponent<HealthArtifact>().HPtoUse);
                DestroyImmediate(awardedArtifact);
            }
            if(new List<int>(MelteLor.GameState.GetIntArray("Artifact")).Contains(WPUpgradeIndex))
            {
                GameObject awardedArtifact = Instantiate(artifacts.existingItems[WPUpgradeIndex].gameObject) as GameObject;
                awardedArtifact.GetComponent<MagicArtifact>().setItemLevel(MelteLor.GameState.GetInt("Artifact" + WPUpgradeIndex + "level", 1));
                MelteLor.GameState.SetInt("WPBarSize", awardedArtifact.GetComponent<MagicArtifact>().barSizeToUse);
                BCWPUpdate(awardedArtifact.GetComponent<MagicArtifact>().WPtoUse);
                DestroyImmediate(awardedArtifact);
            }
        }
        #endregion

        //HACK This is what must be done for the HPWP separator bar to look decently
        void scaleSeparator()
        {
            Transform sep = transform.Find("LifeBarSeparator");
            Transform hpPiv = transform.Find(HEALTH_BAR + "/Middle");
            Transform wpPiv = transform.Find(MAGIC_BAR + "/Middle");

            // Chooses whichever of the two bar middles scores lower on localScale.x plus
            // position.x times 100.
            Transform targetPivot = (hpPiv.localScale.x + (hpPiv.position.x * 100) < wpPiv.localScale.x + (wpPiv.position.x * 100) ? hpPiv : wpPiv);

            // Worked example: target scale 5, target x 1.0 and separator x 0.8 give Round(0.1, 2)
            // + 0.2 = 0.3, so the separator's x scale becomes 30.
            float newScale = (float)System.Math.Round((targetPivot.localScale.x / 50), 2) + targetPivot.position.x - sep.position.x;
            sep.localScale = new Vector3(newScale * 100, 1, 1);
        }

        /// <summary>
        /// Scale is reset to 1 first so bounds.size.x gives the unscaled sprite width. barLength is
        /// the Start-to-End distance in sprite widths, rounded to 2 places. For example, a distance
        /// of 2.0 and a width of 0.5 give 4, and a value of 3 of 4 gives a scale of 3. The division
        /// is a float division, so a maxValue of 0 gives no exception but a non-finite scale.
        /// </summary>
        void populateBar(GameObject barPoint, int barValue, int maxValue, GameObject barParent)
        {
            barPoint.transform.localScale = new Vector3(1, 1, 1);
            float initialPoint = barParent.transform.Find("Start/Point").transform.position.x;
            float currentPoint = barParent.transform.Find("End/Point").transform.position.x;
            float barLength = (float)System.Math.Round((currentPoint - initialPoint) / barPoint.GetComponent<SpriteRenderer>().bounds.size.x, 2);
            float newScale = barLength * ((float)barValue / (float)maxValue);
            barPoint.transform.localScale = new Vector3(newScale , 1, 1);
        }

        /// <summary>
        /// Middle is set to scale 1 so its first child's unscaled width can be measured. Middle is
        /// then stretched by barSize, and End is moved to that width times barSize. For example, a
        /// width of 0.32 and barSize 5 put End at local x 1.6. A "Value" child, if present, is
        /// centred between the Start and End points.
        /// </summary>
        void createBar(int barSize, GameObject barParent)
        {
            GameObject middle = barParent.transform.Find("Middle").gameObject;
            middle.transform.localScale = new Vector3(1, 1, 1);
            float middlePieceLength = middle.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.size.x;
            Transform startt = barParent.transform.Find("Start");
            middle.transform.localScale = new Vector3(barSize, 1, 1);
            barParent.transform.Find("End").localPosition = new Vector3((float)System.Math.Round(middlePieceLength * barSize, 2),
                barParent.transform.Find("End").localPosition.y,
                barParent.transform.Find("End").localPosition.z);

            if (barParent.transform.Find("Value") != null)
            {
                float wpEndx = barParent.transform.Find("End/Point").position.x;
                float wpStarx = startt.Find("Point").position.x;
                float wpValuey = barParent.transform.Find("Value").position.y;
                float wpValuez = barParent.transform.Find("Value").position.z;
                barParent.transform.Find("Value").position = new Vector3(startt.Find("Point").position.x + ((wpEndx - wpStarx) / 2), wpValuey, wpValuez);
            }
        }

        /// <summary>
        /// Each glow lasts half of WPBlinkRate, which is also the InvokeRepeating period, so the
        /// bar is lit for half of each cycle.
        /// </summary>
        void blinkWPBar()
        {
            MelteLor.FX.TimedGlow.instance.glow(wpRenderers, WPBlinkColor, WPBlinkRate / 2);
        }

        public Color WPBlinkColor;
        /// <summary>
        /// Used both as the repeat period of blinkWPBar and, halved, as its glow length.
        /// </summary>
        public float WPBlinkRate;
        public Color WPNegativeFontColor;
        public Color WPNegativeOutlineColor;
        public int squirePowerBarSize = 1;
        public int HPUpgradeIndex;
        public int WPUpgradeIndex;
        public Inventory artifacts;
        public List<Inventory> inventories;
        public Color godModeColor = Color.yellow;

        public bool coopTextShouldAnimate = true;
        /// <summary>
        /// Seconds the co-op hint text stays before fading. coopTextDurationCounter counts down
        /// from it.
        /// </summary>
        public float coopTextDuration = 10;

        [SerializeField]
        GameObject _pcObjects;

        [SerializeField]
        GameObject _consoleObjects;

        private GameObject currentWeapon;
        private int maxHP, maxWP, currentHP, currentWP;
        private GameObject weaponSymbolPivot;
        float coopTextDurationCounter;
        
        GameObject hpPoint, wpPoint, powerPoint;
        Color wpOriginalFontColor, wpOriginalOutlineColor;
        List<Renderer> wpRenderers;
        CoopActivator _coopActivator;

        #region GUI Paths
        //GameObjects
        const string HEALTH_BAR = "HPBar";
        const string MAGIC_BAR = "WPBar";
        /// <summary>
        /// All paths are looked up with transform.Find relative to this HUD object, so renaming a
        /// child in the prefab breaks the matching lookup.
        /// </summary>
        const string HEALTH_BAR_PATH = "HPBar/Bar";
        const string MAGIC_BAR_PATH = "WPBar/Bar";
        const string SQUIRE_POWERBAR_PATH = "SquireIcon/SquirePowerBar/Bar";
        const string MAGIC_VALUE = "Value";
        const string WEAPON_PORTRAIT = "WeaponPortrait";
        const string SQUIRE_ICON = "SquireIcon";
        const string SQUIRE_POWERBAR = "SquireIcon/SquirePowerBar";
        const string POTION_CHILD_VALUE = "PotionIcon/Num/NumValue";
        const string POTION_CHILD = "PotionIcon/PotionIconSprite";
        const string LIVES_COUNT = "LifeCount";
        const string COIN_VALUE = "Coin/Money";

        //Used on instantiation/destroing/modification
        const string ICON_CHILD = "Icon";
        const string FACE_CHILD = "KnightFace";
        const string SQUIRE_ICON_CHILD = "SquireIcon/SquireIconSprite";
        const string SQUIRE_LEVEL_CHILD = "SquireIcon/Level/LevelValue";
        const string SQUIRE_LEVEL_ANIM_CHILD = "SquireIcon/Level/LevelValueAnim";
        #endregion
    }
}
