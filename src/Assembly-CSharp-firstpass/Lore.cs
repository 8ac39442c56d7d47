/*
 * Drives one bestiary entry. On Start it moves itself under the "Bestiary" object, clones a sprite
 * prefab into its display with most scripts removed, fills stat labels from GameState, and splits
 * the description into pages. Entries not yet unlocked are masked with "???" unless the Bestiary's
 * revealAll is set. Each frame the Animator bool "Selected" decides whether the display's objects
 * sit on layer 0 or layer 15. Received messages page through the description, open a slide show,
 * or rebuild the text after ObjectLocalized.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelteLor;
using GUI;

public class Lore : MonoBehaviour
{

    public string id;
    public GameObject spriteDisplay;
    public GameObject pagesCounter;
    public Vector2 pagesCounterPosition;
    /// <summary>
    /// Each source adds a GameState value to the end of a label found by path under this transform.
    /// </summary>
    public List<DataSource> dataFromPrefs;
    /// <summary>
    /// Animator bools set to true on the cloned sprite, both in Start and on every markSelected.
    /// </summary>
    public List<string> animationTriggers;
    public Vector3 spriteScale = new Vector3(1f, 1f, 1f);
    public float descriptionWidth = 2.2f;
    public float descriptionSpacing = 1.1f;
    /// <summary>
    /// Start lowers this by one, and each page then holds one line fewer again: the default 10
    /// becomes 9, so pages hold 8 lines.
    /// </summary>
    public int descriptionLines = 10;
    public float fontSizeTitle = .025f;
    public float fontSizeName = .022f;
    public float titleSize = 2.4f;
    public float nameSize = 1.9f;
    /// <summary>
    /// Matched against each script's full type name. Start always adds "AnimationEventErrorCleaner"
    /// to it.
    /// </summary>
    public List<string> scriptsNotToKill;

    public GameObject loreSlideShow;



    private Transform displayPoint;
    private Transform display;
    private TextMesh descriptionText;
    private TextSize descriptionTextSize;
    private GameObject spriteClone;
    private GameObject root;
    private List<string> pages;
    private int currentPage;
    private GameObject pagesCounterDisplay;
    private Animator anim;

    /// <summary>
    /// True when revealAll is off, id is non-empty and id is absent from the "Compendium" array. An
    /// empty id is never hidden.
    /// </summary>
    private bool shouldHide;

    void Start()
    {
        // Must run only once, because the paging in breakIntoPages depends on the lowered value.
        descriptionLines--;
        root = GameObject.Find("Root");
        transform.parent = GameObject.Find("Bestiary").transform;
        displayPoint = transform.parent.Find("LoreDisplayPoint");
        display = transform.Find("Display");
        display.gameObject.SetActive(true);
        descriptionText = transform.Find("Display/Description").GetComponent<TextMesh>();
        descriptionText.lineSpacing = descriptionSpacing;
        descriptionTextSize = new TextSize(descriptionText);
        scriptsNotToKill.Add("AnimationEventErrorCleaner");

        spriteClone = GameObject.Instantiate(spriteDisplay);
        spriteClone.transform.parent = display.Find("SpriteDisplayPoint");
        spriteClone.transform.localPosition = Vector3.zero;
        spriteClone.transform.localScale = spriteScale;
        anim = spriteClone.GetComponent<Animator>();

        // Worked out before the calls below, since setStatInformation and showDisplay read it.
        shouldHide = !transform.parent.GetComponent<Bestiary>().revealAll && id != "" && !(new List<string>(GameState.GetStringArray("Compendium")).Contains(id));

        disableStuffFromSprite();
        resizeFonts();
        setStatInformation();
        breakIntoPages();
        hideDisplay();
    }
    /// <summary>
    /// Keeps the display layer in step with the Animator's "Selected" bool, changing layers only
    /// when they differ.
    /// </summary>
    void Update()
    {
        if (!GetComponent<Animator>().GetBool("Selected") && display.gameObject.layer != 15) {
            hideDisplay();
        } else if (GetComponent<Animator>().GetBool("Selected") && display.gameObject.layer != 0) {
            showDisplay();
        }
    }

    /// <summary>
    /// Moves the display to the Bestiary's LoreDisplayPoint and rewinds to page 0. The counter
    /// exists here whenever pages is non-empty, because breakIntoPages creates it in that case.
    /// </summary>
    public void markSelected()
    {
        display.position = displayPoint.position;
        foreach (string trigger in animationTriggers)
        {
            anim.SetBool(trigger, true);
        }
        showDisplay();
        if (pages.Count > 0)
        {
            descriptionText.text = pages[0];
            currentPage = 0;
            pagesCounterDisplay.GetComponent<TextMesh>().text = (currentPage + 1) + "/" + pages.Count;
        }
    }

    /// <summary>
    /// Applies each font size, then shrinks the text evenly in x and y if it is wider than its
    /// limit. Example: a title 3.6 wide with titleSize 2.4 gives ratio 1.5, so the scale becomes
    /// about 0.667.
    /// </summary>
    void resizeFonts()
    {
        TextMesh title = transform.Find("Display/Title").GetComponent<TextMesh>();
        TextMesh name = transform.Find("Name").GetComponent<TextMesh>();
        TextSize size = new TextSize(title);
        title.characterSize = fontSizeTitle;
        title.transform.localScale = new Vector3(1f, 1f, 1f);
        if (size.GetTextWidth(title.text) > titleSize) {
            float ratio = size.GetTextWidth(title.text) / (titleSize);
            title.transform.localScale = new Vector3(title.transform.localScale.x / ratio, title.transform.localScale.y / ratio, 1f);
        }
        size = new TextSize(name);
        name.characterSize = fontSizeName;
        name.transform.localScale = new Vector3(1f, 1f, 1f);
        if (size.GetTextWidth(name.text) > nameSize) {
            float ratio = size.GetTextWidth(name.text) / (nameSize);
            name.transform.localScale = new Vector3(name.transform.localScale.x / ratio, name.transform.localScale.y / ratio, 1f);
        }
    }

    void OnUnselected()
    {
        hideDisplay();
    }


    /// <summary>
    /// Selecting the item through the scroller cycles forward, so after the last page it returns to
    /// page 0.
    /// </summary>
    void OnScrollerItemSelected(GameObject item)
    {
        if (item == this.gameObject && pages.Count > 0) {
            nextPage(true);
        }
    }

    /// <summary>
    /// Returns early while root is unset, as it is before Start runs. Otherwise it masks hidden
    /// entries again, then refits and repages the text.
    /// </summary>
    void ObjectLocalized()
    {
        if (root == null) {
            return;
        }
        if (shouldHide) {
            transform.Find("Display/Title").GetComponent<TextMesh>().text = "???";
            transform.Find("Name").GetComponent<TextMesh>().text = "???";
            descriptionText.text = "???";
        }
        resizeFonts();
        breakIntoPages();
        setStatInformation();
        if (!GetComponent<Animator>().GetBool("Selected") && display.gameObject.layer != 15) {
            hideDisplay();
        }
    }


    /// <summary>
    /// Left and right stop at the first and last page, unlike the cycling in
    /// OnScrollerItemSelected.
    /// </summary>
    void OnLeft()
    {
        if (pages.Count > 0) {
            previousPage(false);
        }
    }
    void OnRight()
    {
        if (pages.Count > 0) {
            nextPage(false);
        }
    }

    /// <summary>
    /// Opens only for a selected entry that has a slide show prefab and whose id is unlocked or
    /// empty. The slide show gets input focus and gets root as its objectToReturn.
    /// </summary>
    void OnContextX() {
        if (GetComponent<Animator>().GetBool("Selected") && loreSlideShow != null) {
            if (new List<string>(GameState.GetStringArray("Compendium")).Contains(id) || id == "") {
                GameObject slideShow = GameObject.Instantiate(loreSlideShow, new Vector3(0, 0, -3.5f), transform.rotation);
                root.GetComponent<InputListener>().unignoreKeyButton("Start", "Return");
                slideShow.transform.parent = root.transform;
                root.GetComponent<InputListener>().setFocus(slideShow);
                slideShow.GetComponent<SlideShow>().objectToReturn = root;
                slideShow.GetComponent<SlideShow>().startSlideShow();
            }
        }
    }


    /// <summary>
    /// With cycle, moving past the last page wraps to 0. Without it, the index stays on the last
    /// page. Example with 3 pages on page index 2: cycle gives 0, no cycle keeps 2.
    /// </summary>
    public void nextPage(bool cycle)
    {
        currentPage++;
        if (currentPage >= pages.Count & cycle)
        {
            currentPage = 0;
        }
        else if (currentPage >= pages.Count)
        {
            currentPage = pages.Count - 1;
        }
        descriptionText.text = pages[currentPage];
        pagesCounterDisplay.GetComponent<TextMesh>().text = (currentPage + 1) + "/" + pages.Count;
    }
    /// <summary>
    /// The mirror of nextPage: with cycle, going before page 0 wraps to the last page. Without it,
    /// the index stays at 0.
    /// </summary>
    public void previousPage(bool cycle)
    {
        currentPage--;
        if (currentPage < 0 & cycle)
        {
            currentPage = pages.Count - 1;
        }
        else if (currentPage < 0)
        {
            currentPage = 0;
        }
        descriptionText.text = pages[currentPage];
        pagesCounterDisplay.GetComponent<TextMesh>().text = (currentPage + 1) + "/" + pages.Count;
    }

    void breakIntoPages() {
        descriptionTextSize.FitToWidth(descriptionWidth);
        pages = new List<string>();
        string[] separator = { Environment.NewLine };
        List<string> textLines = new List<string>(descriptionText.text.Split(separator, StringSplitOptions.None));
        if (textLines.Count > descriptionLines) {
            int pagesCount = Mathf.CeilToInt(textLines.Count / (float)(descriptionLines - 1));
            for (int i = 0; i < pagesCount; i++) {
                int initialLine = (descriptionLines - 1) * i;
                string newPage;
                // The last page takes only the lines that remain, so GetRange never runs past the
                // end of the list.
                if (textLines.Count > (descriptionLines - 1) + initialLine) {
                    newPage = string.Join(Environment.NewLine, textLines.GetRange(initialLine, descriptionLines - 1).ToArray());
                } else {
                    newPage = string.Join(Environment.NewLine, textLines.GetRange(initialLine, textLines.Count - initialLine).ToArray());
                }
                pages.Add(newPage);
            }

        }

        if (pages.Count > 0) {
            // Reuses an existing counter rather than creating another each time the text is
            // rebuilt.
            pagesCounterDisplay = pagesCounterDisplay == null ? GameObject.Instantiate(pagesCounter, display.position + (Vector3)pagesCounterPosition, transform.rotation) : pagesCounterDisplay;
            pagesCounterDisplay.transform.parent = display;
            // Copies the display's current layer to the counter, so the counter is hidden or shown
            // along with the display.
            foreach (Transform child in pagesCounterDisplay.GetComponentsInChildren<Transform>(true)) {
                child.gameObject.layer = display.gameObject.layer;
            }
            pagesCounterDisplay.GetComponent<TextMesh>().text = (currentPage + 1) + "/" + pages.Count;
            descriptionText.text = pages[0];
        } else {
            // Text that fits on one screen needs no counter, so an existing one is destroyed.
            if (pagesCounterDisplay != null) {
                GameObject.Destroy(pagesCounterDisplay);
            }
        }
    }

    void disableStuffFromSprite()
    {
        foreach (string trigger in animationTriggers)
        {
            anim.SetBool(trigger, true);
        }


        // Destroys every script whose full type name is not in scriptsNotToKill, first on the
        // clone itself and then on its children. Only the display copy of the sprite remains.
        foreach (MonoBehaviour script in spriteClone.GetComponents<MonoBehaviour>())
        {
            if (!scriptsNotToKill.Contains(script.GetType() + "")) {
                UnityEngine.Object.Destroy(script);
            }
        }
        foreach (MonoBehaviour script in spriteClone.GetComponentsInChildren<MonoBehaviour>())
        {
            if (!scriptsNotToKill.Contains(script.GetType() + "")) {
                UnityEngine.Object.Destroy(script);
            }
        }
    }
    /// <summary>
    /// Each label gets the GameState int for propertyName (default 0). If an entry in that
    /// property's string array starts with "key:", the text after the first colon replaces the int.
    /// For example, key "wolf" and entry "wolf:12" give "label 12". The key falls back to id.
    /// </summary>
    void setStatInformation()
    {
        foreach (DataSource source in dataFromPrefs)
        {
            if (!shouldHide) {
                string label = transform.Find(source.textObjectName).GetComponent<TextMesh>().text;
                transform.Find(source.textObjectName).GetComponent<TextMesh>().text = label + " " + GameState.GetInt(source.propertyName, 0);
                foreach (string s in GameState.GetStringArray(source.propertyName)) {
                    string key = string.IsNullOrEmpty(source.key) ? id : source.key;
                    if (s.StartsWith(key + ":")) {
                        transform.Find(source.textObjectName).GetComponent<TextMesh>().text = label + " " + s.Split(':')[1];
                        break;
                    }
                }
            } else {
                // Hidden entries keep their label and get " ???" in place of the value.
                transform.Find(source.textObjectName).GetComponent<TextMesh>().text += " ???";
            }
        }
        if (shouldHide) {
            transform.Find("Display/Title").GetComponent<TextMesh>().text = "???";
            transform.Find("Name").GetComponent<TextMesh>().text = "???";
            descriptionText.text = "???";
            hideSprite();
        }
    }
    /// <summary>
    /// Only the sprite moves to layer 15, so a hidden entry can still show its masked text.
    /// </summary>
    void hideSprite() {
        foreach (Transform child in transform.Find("Display/SpriteDisplayPoint").GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = 15;
        }
    }
    /// <summary>
    /// Re-hides the sprite afterwards, because putting the whole display on layer 0 would otherwise
    /// reveal it.
    /// </summary>
    void showDisplay() {
        foreach (Transform child in display.GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = 0;
        }
        if (shouldHide) {
            hideSprite();
        }
    }
    void hideDisplay() {
        foreach (Transform child in display.GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = 15;
        }
    }

    /// <summary>
    /// Serialized so these sources can be set up in the Inspector through dataFromPrefs.
    /// </summary>
    [System.Serializable]
    public class DataSource
    {
        public string textObjectName;
        public string propertyName;
        public string key;
    }
}
