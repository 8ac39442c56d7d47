/*
 * Manages three save slots on a menu. A nested Slot class copies the game's key-value GameState
 * into fields and writes it back. The MonoBehaviour loads, shows, creates, copies and deletes
 * slots through per-slot IO handlers kept in a static dictionary. On Start, GameState is reset to
 * the inspector defaults and a coroutine asks each handler to load, then polls until each one is
 * done before filling that slot's button or marking it empty. Choosing a filled slot writes its
 * Slot back into GameState and records SelectedSlot, which the static save uses later to pick the
 * handler for the next snapshot. Copy mode is held in copyingSlot, and cursor actions stay
 * disabled until it is cleared by cancel, a successful confirm, or delete.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

using GUI;
using MelteLor;
using MelteLor.Platforms;

/// <summary>
/// Menu component. Its slots array mirrors what the three slot buttons show, with null meaning an
/// empty or ignored slot.
/// </summary>
public class SaveSlots : MonoBehaviour
{
    /// <summary>
    /// Snapshot of one save. Public fields hold GameState values, and per-item levels and
    /// quantities are packed into "id:value" strings, so the whole state lives in plain fields that
    /// reflection can serialize.
    /// </summary>
    [Serializable()]
    public class Slot : ISerializable
    {
        public int version;
        /// <summary>
        /// Not read from GameState. populateSlot sets it when an active DLC bundle is absent, and
        /// SelectSlot then refuses to load the slot.
        /// </summary>
        public bool dlcMissing;

        public string name;
        public int[] Artifact;
        /// <summary>
        /// One "id:level" entry per Artifact id, in the same order as Artifact.
        /// </summary>
        public string[] ArtifactLevels;
        public int[] Weapon;
        public string[] WeaponLevels;
        public int[] Squire;
        public int[] Consumable;
        /// <summary>
        /// One "id:quantity" entry per Consumable id, in the same order as Consumable.
        /// </summary>
        public string[] ConsumableQuantities;

        public string[] LevelsBeaten;
        public string[] compendium;
        public string[] lostAchievements;
        /// <summary>
        /// Entries of the form "collection:item,item", one per collection name stored under the
        /// Collections key.
        /// </summary>
        public string[] collectionsAchievements;

        public int equipedWeapon;
        public int equipedSquire;
        public int equipedConsumable;

        public int startingHP;
        public int startingWP;
        public int HPBarSize;
        public int WPBarSize;

        public int ExtraLifes;
        public int permanentMoney;

        public bool NotFirstTimeTutorial;
        public bool MiddleStory01Played;
        public bool MiddleStory02Played;

        public int timePlayed;

        public int squirePower;

        public int deathTotal;
        public int killsTotal;
        public string[] enemyKills;

        public string[] potionsUsed;
        public string[] weaponShots;
        public string[] weaponKills;
        public string[] weaponAccuracy;
        public string[] weaponHits;
        public string[] runeActivation;
        public string[] squireActivation;

        public string[] leaderboardGold;
        public string[] leaderboardTime;

        public string[] activeDLCS;

        public int knightKill;
        public int cassKill;
        public int thiagoKill;
        public int knightDeath;
        public int cassDeath;
        public int thiagoDeath;

        public int oneBombKill;
        public int oneBerserkKill;

        public bool ShouldShowKeyboardCoopTutorial;
        public int CoopKillsToital;

        public Slot()
        {
            // Each field is read under the same key that load writes, so constructing a Slot and
            // then calling load round-trips the state. Keys without an explicit default here rely
            // on whatever GameState returns for an absent key.
            version = GameState.GetInt("version");

            name = GameState.GetString("SaveFileName", "Untitled");
            Artifact = GameState.GetIntArray("Artifact");

            Weapon = GameState.GetIntArray("Weapon");
            this.Squire = GameState.GetIntArray("Squire");
            Consumable = GameState.GetIntArray("Consumable");

            LevelsBeaten = GameState.GetStringArray("LevelsBeaten");
            equipedWeapon = GameState.GetInt("equipedWeapon");
            equipedSquire = GameState.GetInt("equipedSquire");
            equipedConsumable = GameState.GetInt("equipedConsumable");
            compendium = GameState.GetStringArray("Compendium");
            startingHP = GameState.GetInt("startingHP");
            startingWP = GameState.GetInt("startingWP");
            HPBarSize = GameState.GetInt("HPBarSize");
            WPBarSize = GameState.GetInt("WPBarSize");

            ExtraLifes = GameState.GetInt("ExtraLifes");
            permanentMoney = GameState.GetInt("permanentMoney");

            NotFirstTimeTutorial = GameState.GetBool("NotFirstTimeTutorial");
            MiddleStory01Played = GameState.GetBool("MiddleStory01Played");
            MiddleStory02Played = GameState.GetBool("MiddleStory02Played");

            squirePower = GameState.GetInt("SquirePower", 0);

            lostAchievements = GameState.GetStringArray("LostAchievements");

            deathTotal = GameState.GetInt("DeathsTotal");
            killsTotal = GameState.GetInt("KillsTotal");
            enemyKills = GameState.GetStringArray("EnemyKills");

            potionsUsed = GameState.GetStringArray("PotionsUsed");
            weaponShots = GameState.GetStringArray("WeaponShots");
            weaponKills = GameState.GetStringArray("WeaponKills");
            weaponAccuracy = GameState.GetStringArray("WeaponsAccuracy");
            weaponHits = GameState.GetStringArray("WeaponHits");
            runeActivation = GameState.GetStringArray("RuneActivation");
            squireActivation = GameState.GetStringArray("SquireActivation");

            leaderboardGold = GameState.GetStringArray("LeaderboardGold");
            leaderboardTime = GameState.GetStringArray("LeaderboardTime");

            activeDLCS = GameState.GetStringArray("ActiveDLCS", new string[] { });

            knightKill = GameState.GetInt("KnightKill");
            cassKill = GameState.GetInt("CassKill");
            thiagoKill = GameState.GetInt("ThiagoKill");
            knightDeath = GameState.GetInt("KnightDeath");
            cassDeath = GameState.GetInt("CassDeath");
            thiagoDeath = GameState.GetInt("ThiagoDeath");

            oneBombKill = GameState.GetInt("OneBombKill");
            oneBerserkKill = GameState.GetInt("OneBerserkKill");

            ShouldShowKeyboardCoopTutorial = GameState.GetBool("ShouldShowKeyboardCoopTutorial");
            CoopKillsToital = GameState.GetInt("CoopKillsToital");

            // Adds the seconds elapsed since the last save to the stored total. With no
            // LastSavedTime, the default equals now, so nothing is added. Example: TimePlayed 100,
            // LastSavedTime 40.2 and now 100.5 add round(60.3)=60, giving 160.
            timePlayed = GameState.GetInt("TimePlayed") + Mathf.RoundToInt(Time.realtimeSinceStartup - GameState.GetFloat("LastSavedTime", Time.realtimeSinceStartup));

            WeaponLevels = new string[Weapon.Length];
            for (int i = 0; i < Weapon.Length; i++)
            {
                // Level defaults to 1 when the per-weapon key is absent. For example, ids [2,5]
                // with Weapon2level=3 give "2:3" and "5:1".
                WeaponLevels[i] = Weapon[i] + ":" + GameState.GetInt("Weapon" + Weapon[i] + "level", 1);
            }

            ArtifactLevels = new string[Artifact.Length];
            for (int i = 0; i < Artifact.Length; i++)
            {
                ArtifactLevels[i] = Artifact[i] + ":" + GameState.GetInt("Artifact" + Artifact[i] + "level", 1);
            }

            ConsumableQuantities = new string[Consumable.Length];
            for (int i = 0; i < Consumable.Length; i++)
            {
                // Quantities default to 0 here, unlike levels, which default to 1.
                ConsumableQuantities[i] = Consumable[i] + ":" + GameState.GetInt("Consumable" + Consumable[i] + "quantity", 0);
            }

            var _collectionsAchievements = GameState.GetStringArray("Collections");
            collectionsAchievements = new string[_collectionsAchievements.Length];
            for (int i = 0; i < _collectionsAchievements.Length; i++)
            {
                // The collection's item list is joined after its name. For example, collection "A"
                // holding items x and y becomes "A:x,y".
                collectionsAchievements[i] = _collectionsAchievements[i] + ":" + String.Join(",", GameState.GetStringArray("Collections" + _collectionsAchievements[i]));
            }
        }

        public void load()
        {
            // Writes every field back into GameState under the keys the constructor read, so a
            // slot chosen from the menu becomes the live game state.
            GameState.SetInt("version", version);

            GameState.SetString("SaveFileName", name);
            GameState.SetIntArray("Artifact", Artifact);

            GameState.SetIntArray("Weapon", Weapon);
            GameState.SetIntArray("Squire", this.Squire);

            GameState.SetIntArray("Consumable", Consumable);

            GameState.SetStringArray("LevelsBeaten", LevelsBeaten);
            // Equipped ids are written only when the slot owns that item. Otherwise the key keeps
            // whatever GameState already held.
            if (new List<int>(Weapon).Contains(equipedWeapon))
            {
                GameState.SetInt("equipedWeapon", equipedWeapon);
            }
            if (new List<int>(Squire).Contains(equipedSquire))
            {
                GameState.SetInt("equipedSquire", equipedSquire);
            }
            if (new List<int>(Consumable).Contains(equipedConsumable))
            {
                GameState.SetInt("equipedConsumable", equipedConsumable);
            }
            GameState.SetStringArray("Compendium", compendium);
            GameState.SetStringArray("LostAchievements", lostAchievements);
            // Runs after Compendium and LostAchievements are written and before the collection
            // keys below are restored.
            Achievement.updateCollectionStats();
            GameState.SetInt("startingHP", startingHP);
            GameState.SetInt("startingWP", startingWP);
            GameState.SetInt("HPBarSize", HPBarSize);
            GameState.SetInt("WPBarSize", WPBarSize);

            GameState.SetInt("ExtraLifes", ExtraLifes);
            GameState.SetInt("permanentMoney", permanentMoney);

            GameState.SetInt("TimePlayed", timePlayed);
            // Sets now as the baseline, because timePlayed already covers play up to this point.
            // The next snapshot then adds only the time after this load.
            GameState.SetFloat("LastSavedTime", Time.realtimeSinceStartup);

            GameState.SetBool("NotFirstTimeTutorial", NotFirstTimeTutorial);
            GameState.SetBool("MiddleStory01Played", MiddleStory01Played);
            GameState.SetBool("MiddleStory02Played", MiddleStory02Played);

            GameState.SetInt("SquirePower", squirePower);

            GameState.SetInt("DeathsTotal", deathTotal);
            GameState.SetInt("KillsTotal", killsTotal);
            GameState.SetStringArray("EnemyKills", enemyKills);

            GameState.SetStringArray("PotionsUsed", potionsUsed);
            GameState.SetStringArray("WeaponShots", weaponShots);
            GameState.SetStringArray("WeaponKills", weaponKills);
            GameState.SetStringArray("WeaponsAccuracy", weaponAccuracy);
            GameState.SetStringArray("WeaponHits", weaponHits);
            GameState.SetStringArray("RuneActivation", runeActivation);
            GameState.SetStringArray("SquireActivation", squireActivation);

            // A Slot restored by the deserializing constructor without these entries leaves them
            // null, and skipping the write keeps the existing GameState keys.
            if (leaderboardGold != null)
            {
                GameState.SetStringArray("LeaderboardGold", leaderboardGold);
            }
            if (leaderboardTime != null)
            {
                GameState.SetStringArray("LeaderboardTime", leaderboardTime);
            }

            GameState.SetStringArray("ActiveDLCS", activeDLCS);

            GameState.SetInt("KnightKill", knightKill);
            GameState.SetInt("CassKill", cassKill);
            GameState.SetInt("ThiagoKill", thiagoKill);
            GameState.SetInt("KnightDeath", knightDeath);
            GameState.SetInt("CassDeath", cassDeath);
            GameState.SetInt("ThiagoDeath", thiagoDeath);

            GameState.SetInt("OneBombKill", oneBombKill);
            GameState.SetInt("OneBerserkKill", oneBerserkKill);

            GameState.SetBool("ShouldShowKeyboardCoopTutorial", ShouldShowKeyboardCoopTutorial);
            GameState.SetInt("CoopKillsToital", CoopKillsToital);

            // Unpacks the "id:value" strings built by the constructor. Int32.Parse throws if the
            // part after the colon is not an integer.
            foreach (string stat in WeaponLevels)
            {
                GameState.SetInt("Weapon" + stat.Split(':')[0] + "level", Int32.Parse(stat.Split(':')[1]));
            }
            foreach (string stat in ArtifactLevels)
            {
                GameState.SetInt("Artifact" + stat.Split(':')[0] + "level", Int32.Parse(stat.Split(':')[1]));
            }
            foreach (string stat in ConsumableQuantities)
            {
                GameState.SetInt("Consumable" + stat.Split(':')[0] + "quantity", Int32.Parse(stat.Split(':')[1]));
            }

            // Rebuilds the collection name list from the text before each colon. Each item list is
            // written under "Collections" plus that name, the inverse of the constructor's
            // packing.
            string[] _collectionsAchievements = new string[collectionsAchievements.Length];
            for (int i = 0; i < collectionsAchievements.Length; i++)
            {
                _collectionsAchievements[i] = collectionsAchievements[i].Split(':')[0];
                string[] collectedAchievements = collectionsAchievements[i].Split(':')[1].Split(',');
                GameState.SetStringArray("Collections" + _collectionsAchievements[i], collectedAchievements);
            }
            GameState.SetStringArray("Collections", _collectionsAchievements);
        }

        // Save object
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Adds every public instance field, dlcMissing included, under its field name and
            // type, so any new public field is serialized with no change here.
            foreach (FieldInfo fieldInfo in this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                info.AddValue(fieldInfo.Name, fieldInfo.GetValue(this), fieldInfo.FieldType);
            }
        }

        // load object
        public Slot(SerializationInfo info, StreamingContext context)
        {
            // Restores fields by matching entry names to public instance fields. Entries with no
            // matching field are skipped, and fields absent from the data keep their defaults (0,
            // false or null). The parameterless constructor is not run, so GameState is not read.
            foreach (SerializationEntry entry in info)
            {
                FieldInfo field = this.GetType().GetField(entry.Name, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(this, entry.Value);
                }
            }
        }

    }

    /// <summary>
    /// Slot i uses the handler key "slot"+i and the button "Buttons/Slot"+(i+1).
    /// </summary>
    public const int NUM_SLOTS = 3;

    /// <summary>
    /// Defaults that resetPlayer writes into GameState for a fresh player.
    /// </summary>
    public int startingHP;
    public int startingWP;
    public int startingExtraLives;
    public int initialMoney;

    public int initialHPBarSize;
    public int initialWPBarSize;

    /// <summary>
    /// version is stamped into GameState by resetPlayer and so into new saves. Loaded files below
    /// minimunVersion are shown as empty.
    /// </summary>
    public int version;
    public int minimunVersion;

    public Inventory artifactInventory;
    public Inventory weaponInventory;

    public GameObject confirmDelete;
    public GameObject keyboard;
    public GameObject lastMenu;

    private GameObject root;
    /// <summary>
    /// Non-null only while copy mode is active. It holds the source slot, and copyingSlotIndex
    /// holds that slot's index.
    /// </summary>
    private Slot copyingSlot;
    private int copyingSlotIndex;
    /// <summary>
    /// Index chosen on an empty slot in SelectSlot, used by createSave as the target.
    /// </summary>
    private int creationSlot;

    Slot[] slots = new Slot[NUM_SLOTS];

    /// <summary>
    /// Static, so handlers and their loaded files persist across menu instances. Entries are added
    /// lazily by updateSlots.
    /// </summary>
    private static Dictionary<string, IIOHandler<Slot>> handlers = new Dictionary<string, IIOHandler<Slot>>();

    public static IIOHandler<Slot> save()
    {
        Slot currentSlot = new Slot();
        // Picks the handler for SelectedSlot (default 0). This throws KeyNotFoundException if
        // updateSlots has not yet registered that handler.
        IIOHandler<Slot> handler = handlers["slot" + GameState.GetInt("SelectedSlot", 0)];
        handler.save(currentSlot);

        // Resets the timing baseline and stores the accumulated total, so the next snapshot adds
        // only later play. For example, a snapshot of 160 stores TimePlayed 160 with LastSavedTime
        // set to now.
        GameState.SetFloat("LastSavedTime", Time.realtimeSinceStartup);
        GameState.SetInt("TimePlayed", currentSlot.timePlayed);

        Achievement.updateCollectionStats();

        return handler;
    }

    public static IIOHandler<Slot> load(int slotIndex)
    {
        // Only starts the handler's load. The result is read later from handler.file once done is
        // true, as updateSlots does.
        IIOHandler<Slot> handler = handlers["slot" + slotIndex];
        handler.load();
        return handler;
    }

    public void createSave(string name)
    {
        // Clears the previous player's progress so the new save starts from the inspector
        // defaults.
        resetPlayer();

        GameState.SetString("SaveFileName", name);
        // save() reads SelectedSlot to choose its handler, so it must be set before the call
        // below.
        GameState.SetInt("SelectedSlot", creationSlot);

        GameState.SetInt("TimePlayed", 0);

        var handler = save();
        slots[creationSlot] = handler.file;
        populateSlot(handler.file, creationSlot);
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void HackSceneShortcut()
    {
        var s = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
    }

    void Start()
    {
        root = GameObject.Find("Root");
        // DontRequireReceiver lets children without an OnUpdateButtonLabel handler ignore the
        // message.
        BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
        // Keeps GameState at defaults while the menu is open. Choosing a slot overwrites it
        // through Slot.load.
        resetPlayer();

        StartCoroutine(updateSlots());
    }

    void Update()
    {
        if (copyingSlot == null)
        {
            // Re-enables cursor actions every frame outside copy mode. OnContextY disables them
            // when copying begins.
            transform.Find("Cursor").GetComponent<MenuCursor>().enableCursorActions();
        }
    }

    void SelectSlot(int index)
    {
        // A filled slot is loaded and the game continues. An empty slot opens the name keyboard,
        // but only once updateSlots has a finished handler for it.
        Slot slot = slots[index];
        string handlerId = String.Format("slot{0}", index);

        //if slot is different form 'null' it means that there is save file with some achievements you have already done
        if (slot != null)
        {
            // Set by populateSlot when a required DLC bundle is missing.
            if (slot.dlcMissing)
            {
                //It means that there is file, but user will not be able to play with it

                root.GetComponent<SFXManager>().playSound("GUI_CantUse", this.gameObject);
                return;
            }

            //in case if slot was chosen - we connect controller
            root.GetComponent<InputListener>().GetControllerUsedAndAssignToPlayer();
            // Select save
            root.GetComponent<SFXManager>().playSound("GUI_EnterGame", this.gameObject);
            // Writes the slot into GameState before continueGame is sent, so the next menu sees
            // this slot's state.
            slot.load();

            lastMenu.SendMessage("continueGame");

            // Set after load so that save() later targets this slot. The coop tutorial flag is
            // forced on, overriding the loaded value.
            GameState.SetInt("SelectedSlot", index);
            GameState.SetBool("ShouldShowKeyboardCoopTutorial", true);
        } //slot might or might not contain file with save, but we might have handler with some data insude of it
        else if (handlers.ContainsKey(handlerId) && handlers[handlerId].done)
        {
            // Create save
            //we pressed on empty slot, it means that we want to create new file and we need to set a name to it

            creationSlot = index;
            // The keyboard is spawned as a child offset by -2 on local z and given focus.
            // createSave later uses creationSlot as the target.
            GameObject keyboardInstance = (GameObject)GameObject.Instantiate(keyboard, transform.position, transform.rotation);
            keyboardInstance.transform.parent = transform;
            keyboardInstance.transform.localPosition += new Vector3(0, 0, -2);
            root.SendMessage("setFocus", keyboardInstance);
        }
    }

    /// <summary>
    /// Button handlers map buttons 1 to 3 onto slot indices 0 to 2.
    /// </summary>
    void MenuSlot1()
    {
        SelectSlot(0);
    }
    void MenuSlot2()
    {
        SelectSlot(1);
    }
    void MenuSlot3()
    {
        SelectSlot(2);
    }

    void MenuBack()
    {
        // Hands focus back to the previous menu and resets it before this menu destroys itself.
        root.SendMessage("setFocus", lastMenu);
        lastMenu.GetComponent<MainMenu>().resetMainMenu();
        Destroy(gameObject);
    }

    void OnContextX()
    {
        // Deletion is offered only for a filled selection.
        if (slots[transform.Find("Cursor").GetComponent<MenuCursor>().currentSelection] == null)
            return;

        GameObject confirmDeleteInstance = (GameObject)GameObject.Instantiate(confirmDelete, transform.position, transform.rotation);
        confirmDeleteInstance.transform.parent = transform;
        confirmDeleteInstance.transform.localPosition += new Vector3(0, 0, -2);
        // No only restores focus and clears copy mode. Yes runs deleteSlot.
        confirmDeleteInstance.GetComponent<ConfirmMenu>().noMethod = afterDelete;
        confirmDeleteInstance.GetComponent<ConfirmMenu>().yesMethod = deleteSlot;
        root.SendMessage("setFocus", confirmDeleteInstance);
    }

    void OnCancel()
    {
        if (copyingSlot == null)
        {
            return;
        }
        // Leaves copy mode: stops the source button's copying animation and returns its option to
        // the cursor.
        transform.Find("Buttons/Slot" + (copyingSlotIndex + 1)).GetComponent<Animator>().SetBool("Copying", false);
        copyingSlot = null;
        transform.Find("Cursor").GetComponent<MenuCursor>().enableOption(copyingSlotIndex);
    }

    void OnConfirm()
    {
        if (copyingSlot == null)
        {
            return;
        }

        OnContextY();
        if (slots[transform.Find("Cursor").GetComponent<MenuCursor>().currentSelection] == null)
        {
            // Copies only into an empty target. A filled target plays the can't-use sound, and
            // copy mode stays on.
            copySlot(copyingSlot, transform.Find("Cursor").GetComponent<MenuCursor>().currentSelection);
            copyingSlot = null;
            transform.Find("Cursor").GetComponent<MenuCursor>().enableOption(copyingSlotIndex);
            transform.Find("Buttons/Slot" + (copyingSlotIndex + 1)).GetComponent<Animator>().SetBool("Copying", false);
        }
        else
        {
            root.GetComponent<SFXManager>().playSound("GUI_CantUse", this.gameObject);
        }
    }

    void OnContextY()
    {
        int selectedSlot = transform.Find("Cursor").GetComponent<MenuCursor>().currentSelection;
        // Ignores empty slots, and ignores a second copy request while one is in progress.
        if (slots[selectedSlot] == null || copyingSlot != null)
            return;

        copyingSlot = slots[selectedSlot];
        copyingSlotIndex = selectedSlot;
        transform.Find("Buttons/Slot" + (selectedSlot + 1)).GetComponent<Animator>().SetBool("Copying", true);
        // The source option is removed from the cursor, and cursor actions stay disabled until
        // Update sees copyingSlot cleared.
        transform.Find("Cursor").GetComponent<MenuCursor>().removeOption(selectedSlot);
        transform.Find("Cursor").GetComponent<MenuCursor>().disableCursorActions();
    }

    IEnumerator updateSlots()
    {
        // Starts with all slots empty. Each entry is filled once its handler reports done.
        slots = new Slot[3];

        List<IIOHandler<Slot>> _handlers = new List<IIOHandler<Slot>>();
        List<IIOHandler<Slot>> processedHandlers = new List<IIOHandler<Slot>>();

        for (int i = 0; i < NUM_SLOTS; i++)
        {
            IIOHandler<Slot> handler;
            if (!SaveSlots.handlers.ContainsKey("slot" + i))
            {
                // The platform handler id differs from the dictionary key: "slot_de"+i versus
                // "slot"+i.
                handler = Platform.instance.getIOHandler<Slot>("slot_de" + i);
                SaveSlots.handlers.Add("slot" + i, handler);
            }
            else
            {
                handler = SaveSlots.handlers["slot" + i];
            }
            // Every handler reloads each time the menu opens, even when it is already registered.
            handler.load();

            _handlers.Add(handler);
        }

        // When detecting data corruption the handler will delete it, but we won't be able to tell if there 'file' is null because of not existing or  
        // because of data corrution. So we need to take some additional time to be sure the data was actually processed.
        //
        while (processedHandlers.Count < _handlers.Count)
        {
            foreach (IIOHandler<Slot> handler in _handlers)
            {
                int index = _handlers.IndexOf(handler);

                //checking if there is data in a file
                if (handler.done && !processedHandlers.Contains(handler) && !transform.Find("Buttons/Slot" + (index + 1)).GetComponent<MenuAnimation>().isAnimating)
                {
                    // A slot is processed once, and only after its handler is done and its button
                    // has stopped animating.
                    Slot file = handler.file;

                    //adding file to slot
                    slots[index] = file;

                    //saving handler to processed handlers
                    processedHandlers.Add(handler);

                    Debug.Log("Processing slot" + index);

                    // A missing file and a file below minimunVersion are treated alike. For
                    // example, with minimunVersion 3, a version 2 file shows the empty header. The
                    // handler keeps its file, but the slots entry is null, so selecting it offers
                    // creation.
                    if (file != null && file.version >= minimunVersion)
                    {
                        Debug.Log("Populating slot" + index);
                        populateSlot(file, index);
                    }
                    else
                    {
                        Debug.Log("Ignoring slot" + index);
                        slots[index] = null;
                        transform.Find("Buttons/Slot" + (index + 1) + "/Buttons/Data").gameObject.SetActive(false);
                        transform.Find("Buttons/Slot" + (index + 1) + "/Header").gameObject.SetActive(true);
                    }
                }
            }
            // Polls once per frame until all handlers are processed. A handler that never reports
            // done keeps the coroutine running.
            yield return new WaitForEndOfFrame();
        }
    }

    void copySlot(Slot oldSlot, int newSlotIndex)
    {
        // Saves through the target handler. The same Slot instance is then shared by both slot
        // entries, so flags that populateSlot sets on it apply to both.
        handlers["slot" + newSlotIndex].save(oldSlot);
        slots[newSlotIndex] = oldSlot;
        populateSlot(oldSlot, newSlotIndex);
    }

    void deleteSlot()
    {
        // The target is the cursor's current selection. In copy mode the file is not deleted here;
        // copySlot below saves the source into it instead.
        int selectedSlot = transform.Find("Cursor").GetComponent<MenuCursor>().currentSelection;

        if (copyingSlot != null)
        {
            transform.Find("Cursor").GetComponent<MenuCursor>().enableOption(copyingSlotIndex);
            transform.Find("Buttons/Slot" + (copyingSlotIndex + 1)).GetComponent<Animator>().SetBool("Copying", false);
        }
        else
        {
            handlers["slot" + selectedSlot].deleteFile();
        }

        root.GetComponent<SFXManager>().playSound("GUI_EraseGame", this.gameObject);

        // Destroys the weapon icons that populateSlot instantiated under each weapon holder, so a
        // later populateSlot does not stack duplicates.
        foreach (Transform child in transform.Find("Buttons/Slot" + (selectedSlot + 1) + "/Buttons/Data/Progress/Weapons"))
        {
            foreach (Transform icon in child)
            {
                Destroy(icon.gameObject);
            }
        }

        // GameState goes back to the inspector defaults after the erase.
        resetPlayer();

        slots[selectedSlot] = null;
        transform.Find("Buttons/Slot" + (selectedSlot + 1) + "/Buttons/Data").gameObject.SetActive(false);
        transform.Find("Buttons/Slot" + (selectedSlot + 1) + "/Header").gameObject.SetActive(true);

        // Copy mode ends with the source written into the just-cleared slot, and afterDelete then
        // clears copyingSlot.
        if (copyingSlot != null)
        {
            copySlot(copyingSlot, selectedSlot);
        }

        afterDelete();
    }

    void afterDelete()
    {
        // Shared by the confirm dialog's no path and the end of deleteSlot.
        root.SendMessage("setFocus", this.gameObject);
        copyingSlot = null;
    }

    private void resetPlayer()
    {
        // Writes the inspector defaults and removes progress keys. Each per-item key is named from
        // an id in its list, so each list is read and copied before its key is cleared. Deleting
        // "Weapon" first would leave the per-weapon level keys unreachable.
        GameState.SetInt("startingHP", startingHP);
        GameState.SetInt("startingWP", startingWP);
        GameState.SetInt("HPBarSize", initialHPBarSize);
        GameState.SetInt("WPBarSize", initialWPBarSize);
        GameState.SetInt("ExtraLifes", startingExtraLives);

        GameState.SetInt("permanentMoney", initialMoney);

        GameState.SetFloat("TimePlayed", 0);

        GameState.SetInt("version", version);

        /* Weapon */
        foreach (int weaponID in new List<int>(GameState.GetIntArray("Weapon")))
        {
            GameState.DeleteKey("Weapon" + weaponID + "level");
        }
        // Weapon becomes an empty array and equipedWeapon becomes 0, whereas Artifact and the
        // other lists are deleted outright.
        GameState.SetIntArray("Weapon", new int[] { });
        GameState.SetInt("equipedWeapon", 0);

        /* Artifact */
        foreach (int artifactID in new List<int>(GameState.GetIntArray("Artifact")))
        {
            GameState.DeleteKey("Artifact" + artifactID + "level");
        }
        GameState.DeleteKey("Artifact");

        /* Squire */
        GameState.DeleteKey("Squire");
        GameState.DeleteKey("equipedSquire");

        /* Consumable */
        foreach (int consumableID in new List<int>(GameState.GetIntArray("Consumable")))
        {
            GameState.DeleteKey("Consumable" + consumableID + "quantity");
        }
        GameState.DeleteKey("Consumable");
        GameState.DeleteKey("equipedConsumable");

        /* Level progress */
        GameState.DeleteKey("LevelsBeaten");
        GameState.DeleteKey("checkpoint");

        /* Squire */
        GameState.DeleteKey("SquirePower");

        /*Compendium*/
        GameState.DeleteKey("Compendium");

        /* Stage parameters */
        GameState.DeleteKey("StageParameters");

        GameState.DeleteKey("LastSavedTime");

        GameState.DeleteKey("NotFirstTimeTutorial");
        GameState.DeleteKey("MiddleStory01Played");
        GameState.DeleteKey("MiddleStory02Played");

        /* Deleting all achievements' album */

        foreach (string achievementCollection in new List<string>(GameState.GetStringArray("Collections")))
        {
            // Same ordering as the item lists: per-collection keys go first, while the name list
            // can still be read.
            GameState.DeleteKey("Collections" + achievementCollection);
        }
        GameState.DeleteKey("Collections");
        /* Lost achievements ~ Bronze, silver, gold, etc. */
        GameState.DeleteKey("LostAchievements");

        /* Achievements tracking */
        GameState.DeleteKey("DeathsTotal");
        GameState.DeleteKey("KillsTotal");
        GameState.DeleteKey("EnemyKills");
        GameState.DeleteKey("PotionsUsed");
        GameState.DeleteKey("WeaponShots");
        GameState.DeleteKey("WeaponKills");
        GameState.DeleteKey("WeaponsAccuracy");
        GameState.DeleteKey("WeaponHits");
        GameState.DeleteKey("RuneActivation");
        GameState.DeleteKey("SquireActivation");
        GameState.DeleteKey("LeaderboardGold");
        GameState.DeleteKey("LeaderboardTime");
        GameState.DeleteKey("KnightKill");
        GameState.DeleteKey("CassKill");
        GameState.DeleteKey("ThiagoKill");
        GameState.DeleteKey("KnightDeath");
        GameState.DeleteKey("CassDeath");
        GameState.DeleteKey("ThiagoDeath");
        GameState.DeleteKey("OneBombKill");
        GameState.DeleteKey("OneBerserkKill");

        GameState.DeleteKey("ShouldShowKeyboardCoopTutorial");
        GameState.DeleteKey("CoopKillsToital");
    }

    void populateSlot(Slot slot, int i)
    {
        // Fills slot i's button from the given slot. It also sets slot.dlcMissing, which
        // SelectSlot relies on.
        Transform dataTransform = transform.Find("Buttons/Slot" + (i + 1) + "/Buttons/Data");

        dataTransform.gameObject.SetActive(true);

        dataTransform.Find("Title").GetComponent<TextMesh>().text = slot.name;


        if (slot.activeDLCS != null)
        {
            foreach (string dlcID in slot.activeDLCS)
            {
                // Any active DLC without a loaded bundle marks the slot unusable, and nothing here
                // clears that flag.
                if (BundleLoader.instance.getDLCAssetBundle(dlcID) == null)
                {
                    dataTransform.Find("DLCBlock").gameObject.SetActive(true);
                    slot.dlcMissing = true;
                }
            }
        }

        transform.Find("Buttons/Slot" + (i + 1) + "/Header").gameObject.SetActive(false);

        Transform HPBar = dataTransform.Find("Knight/HPBar");
        // Bars scale in x by their stored size. Each end cap sits at the bar position plus
        // scale/50 in x and 0.01 in front. For example, HPBarSize 5 places HPBarEnd 0.1 to the
        // right.
        HPBar.localScale = new Vector3(slot.HPBarSize, 1, 1);
        Transform WPBar = dataTransform.Find("Knight/WPBar");
        WPBar.localScale = new Vector3(slot.WPBarSize, 1, 1);

        dataTransform.Find("Knight/HPBarEnd").position = HPBar.position + new Vector3((HPBar.localScale.x / 50f), 0, -0.01f);
        dataTransform.Find("Knight/WPBarEnd").position = WPBar.position + new Vector3((WPBar.localScale.x / 50f), 0, -0.01f);

        dataTransform.Find("Knight/ExtraLives").GetComponent<TextMesh>().text = "x" + slot.ExtraLifes;

        if (!slot.dlcMissing)
        {
            dataTransform.Find("Progress/Money/Value").GetComponent<TextMesh>().text = slot.permanentMoney.ToString();

            // timePlayed is split into hours, minutes and seconds with integer division. For
            // example, 3725 seconds shows "01:02:05".
            int hours = Mathf.FloorToInt(slot.timePlayed / 3600);
            int minutes = Mathf.FloorToInt((slot.timePlayed % 3600) / 60);
            int seconds = Mathf.FloorToInt((slot.timePlayed % 3600) % 60);
            dataTransform.Find("Progress/Time/Value").GetComponent<TextMesh>().text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");

            // Shows owned artifacts over the inventory's item count minus one. For example, 4
            // owned and 11 items give "4/10".
            dataTransform.Find("Progress/Artifacts/Value").GetComponent<TextMesh>().text = slot.Artifact.Length + "/" + (artifactInventory.existingItems.Count - 1);

            foreach (int weapon in slot.Weapon)
            {
                // Weapon id 0 gets no icon. Every other id needs a holder named by that id under
                // Progress/Weapons, and its icon is cloned from the inventory entry at that index.
                if (weapon != 0)
                {
                    Transform parent = dataTransform.Find("Progress/Weapons").Find(weapon.ToString());
                    Transform icon = (Transform)Instantiate(weaponInventory.existingItems[weapon].itemDisplayer.transform.Find("Icon"), Vector3.zero, parent.rotation);
                    icon.parent = parent;
                    icon.localPosition = new Vector3(0, 0, -0.01f);
                }
            }
        }
        else
        {
            // With a DLC missing, the money, time, artifact and weapon groups are hidden, while
            // the name, bars, lives and DLCBlock stay visible.
            dataTransform.Find("Progress/Money").gameObject.SetActive(false);
            dataTransform.Find("Progress/Time").gameObject.SetActive(false);
            dataTransform.Find("Progress/Artifacts").gameObject.SetActive(false);
            dataTransform.Find("Progress/Weapons").gameObject.SetActive(false);
        }
    }
}
