/*
 * Plays a cutscene of slides, each showing a run of text lines, driven by a countdown in Update
 * that shows one more text each time it reaches zero. Awake builds one text object per
 * durationOfTexts entry and one slide per scene, naming them by index so later steps can find them
 * with transform.Find. Start sizes and centers the texts and records the cutscene id. Nothing
 * advances until startSlideShow sets startSlide. Input can finish a typing text or advance early,
 * and Cancel opens a confirm menu that can skip to the end. The End animation's event restores
 * input and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;

namespace GUI {
public class SlideShow : MonoBehaviour {

	public List<Scene> scenes;
    public GameObject textTemplate;
    public GameObject skipMenu;
    public GameObject objectToReturn;

	public float timeToStartAndEnd = 1.5f;
	public float timeToWaitOnEmptyText = 2f;

	public string musicName = "";

    public bool secretEnding;
    public bool unskipable;
    public string id;

    [System.Serializable]
    public class Scene {
        public GameObject sprite = null;
		/// <summary>
		/// Each entry adds one text object to this scene; here only the count of entries is used.
		/// </summary>
		public List<float> durationOfTexts;
    }       
    
    
    private int textTotalAmount;

    /// <summary>
    /// Starts true so that the first tick shows slide 0.
    /// </summary>
    private bool changeSlide = true;
    private bool activated = true;
    private bool skippable = true;

	/// <summary>
	/// Countdown to the next step; it starts at timeToStartAndEnd, so the first text appears after
	/// that delay.
	/// </summary>
	private float timeBetweenTextCounter;
    /// <summary>
    /// Number of texts shown for the current slide; when it reaches that scene's entry count, the
    /// next slide enters.
    /// </summary>
    private int currentSceneTextCount;

    private GameObject root;
	private float lastFrameTime = 0;
    private GameObject textPivot;
    private GameObject slidePivot;
    private GameObject dialogCursor;
    private bool skipScene = false;
    private bool cutsceneFinished = false;
    private int currentSlide = 0;
    private int currentText = 0;
    private bool startSlide = false;

    void Awake() {

        textPivot = transform.Find("Text").gameObject;
        slidePivot = transform.Find("Slide").gameObject;
        
        // Text names come from one running counter across all scenes, while slide names restart
        // per scene index. For example, scenes with 2 and 3 texts give texts "0".."4" and slides
        // "0","1".
        for (int i = 0; i < scenes.Count; i++) {

            for (int a = 0; a < scenes[i].durationOfTexts.Count; a++) {
                GameObject newTxt = (GameObject)Instantiate(textTemplate,
                    textPivot.transform.position, textPivot.transform.rotation);
                newTxt.transform.parent = textPivot.gameObject.transform;
                newTxt.layer = textPivot.gameObject.layer;
                newTxt.name = textTotalAmount + "";
                textTotalAmount++;
            }

            GameObject newSlide = (GameObject)Instantiate(scenes[i].sprite,
                slidePivot.transform.position, slidePivot.transform.rotation);
            newSlide.transform.parent = slidePivot.gameObject.transform;
            newSlide.layer = slidePivot.gameObject.layer;
            newSlide.name = i + "";
        }
    }

    void Start() {

        for (int i = 0; i < textPivot.gameObject.transform.childCount; i++) {
            GameObject text = textPivot.gameObject.transform.GetChild(i).gameObject;

            TextSize textSize = new TextSize(text.GetComponent<TextMesh>());
            // Text matching this marker string is made fully transparent; Update also treats it as
            // a timed pause.
            if (text.GetComponent<TextMesh>().text == "EMPTYEMPTYEMPTYEMPTYEMPTYEMPTYEMPTY") {
                text.GetComponent<TextMesh>().color = new Color(1, 1, 1, 0);
            }
            textSize.FitToWidth(text.GetComponent<AnimatedText>().animationsContainers[0].maxWidth);
            // Shifts the text left by half its fitted width to center it, and up by 0.1.
            text.transform.localPosition -= new Vector3(textSize.GetTextWidth(text.GetComponent<TextMesh>().text)/2, -0.1f, 0);
        }

		timeBetweenTextCounter = timeToStartAndEnd;

        lastFrameTime = Time.realtimeSinceStartup;

        root = GameObject.Find("Root");
        dialogCursor = transform.Find("DialogCursor").gameObject;

        // While the slideshow runs, Escape and joystick button 7 no longer act as Start, and
        // button 7 acts as Cancel, which opens the skip menu.
        root.GetComponent<InputListener>().ignoreKeyButton("Start", "Escape");
		root.GetComponent<InputListener>().SetEscapeEnabledAsStartMenu(false);
        root.GetComponent<InputListener>().unignoreKeyButton("Cancel", "Joystick1Button7");
        root.GetComponent<InputListener>().ignoreKeyButton("Start", "Joystick1Button7");

        if (id != "") {
            // Going through a HashSet keeps the id from being stored twice.
            HashSet<string> compendium = new HashSet<string>(GameState.GetStringArray("Compendium"));
            compendium.Add(id);
            GameState.SetStringArray("Compendium", new System.Collections.Generic.List<string>(compendium).ToArray());
        }

        if (secretEnding) {
            Achievement.unlockAchievement(AchievementConstants.AC_SECRET_ENDING);
        }
    }
	
	void Update () {

		if(startSlide){
			float currentDeltaTime = Time.deltaTime;
			
			// When the game is slowed or paused, real time since the last frame is used, so the
			// cutscene still plays.
			if(Time.timeScale < 1){
				currentDeltaTime = Time.realtimeSinceStartup - lastFrameTime;
			}

            // Every child Animator is stepped by hand with the chosen delta.
            foreach(Animator anim in GetComponentsInChildren<Animator>()){
                anim.Update(currentDeltaTime);
            }
            
            timeBetweenTextCounter -= currentDeltaTime;

            if (timeBetweenTextCounter <= 0) {

                if (activated) {

                    // All texts have been shown, or a skip was confirmed. The slide and last text
                    // leave, the countdown restarts, and activated turns false, so the next time
                    // the countdown reaches zero the else branch plays End.
                    if ((currentText >= textPivot.transform.childCount) || skipScene) {
                        activated = false;

                        slidePivot.transform.Find(currentSlide + "").GetComponent<Animator>().SetBool("Enter", false);
                        if (currentText != 0) {
                            textPivot.transform.Find((currentText - 1) + "").GetComponent<Animator>().SetBool("Enter", false);
                        }

                        root.BroadcastMessage("OnSlideShowLastSlideFinish", SendMessageOptions.DontRequireReceiver);
                        cutsceneFinished = true;

                        DeactivateDialogCursor();

						timeBetweenTextCounter = timeToStartAndEnd;
                        return;
                    }

                    // For example, with 2 entries in scene 0, texts 0 and 1 show on slide 0; at
                    // the third step the count is 2, so slide 1 enters and the count resets.
                    if(currentSceneTextCount >= scenes[currentSlide].durationOfTexts.Count){
                        currentSlide++;
                        changeSlide = true;
                    }

                    if (changeSlide) {
                        if (currentSlide < scenes.Count) {


                            if (currentSlide != 0) {
                                slidePivot.transform.Find((currentSlide - 1) + "").GetComponent<Animator>().SetBool("Enter", false);
                            }
                            slidePivot.transform.Find(currentSlide + "").GetComponent<Animator>().SetBool("Enter", true);
                            currentSceneTextCount = 0;

                            changeSlide = false;
                        }
                    }

					// Sets the countdown to a very large value, so the next text waits for
					// OnNextDialogLine or skipSlideShow to zero it, unless the marker branch below
					// shortens it.
					timeBetweenTextCounter = 2.1474836E+09f;

                    if (currentText != 0) {
                        textPivot.transform.Find((currentText - 1) + "").GetComponent<Animator>().SetBool("Enter", false);
                    }

                    textPivot.transform.Find(currentText + "").GetComponent<Animator>().SetBool("Enter", true);

                    // A marker text after the first one starts the music once, since musicName is
                    // then cleared, and advances on its own after timeToWaitOnEmptyText.
                    if (currentText != 0 && textPivot.transform.Find(currentText + "").GetComponent<TextMesh>().text == "EMPTYEMPTYEMPTYEMPTYEMPTYEMPTYEMPTY") {
                        if (musicName != "") {
                            root.GetComponent<SFXManager>().playMusic(musicName, false, true);
                            musicName = "";
                        }
                        timeBetweenTextCounter = timeToWaitOnEmptyText;
                    }


                    textPivot.transform.Find(currentText + "").SendMessage("OnTextInAnimationEvent", SendMessageOptions.DontRequireReceiver);
                    currentText++;
                    currentSceneTextCount++;

                } else {

                    GetComponent<Animator>().SetTrigger("End");

                    root.SendMessage("setFocus", objectToReturn);

                }
            }

            // The cursor shows only once the latest text has finished animating.
            if (currentText != 0 && !cutsceneFinished) {
                if (textPivot.transform.Find((currentText - 1) + "").GetComponent<AnimatedText>()
                    .isAnimating(textPivot.transform.Find((currentText - 1) + "").GetComponent<TextMesh>())) {
                    DeactivateDialogCursor();
                } else {
                    ActivateDialogCursor();
                }
            }
		}

        // Updated even while not started, so the first started frame measures only one frame of
        // real time.
        lastFrameTime = Time.realtimeSinceStartup;
    }

    void OnEndAnimationEnd()
    {
        root.BroadcastMessage("OnSlideShowFinish", SendMessageOptions.DontRequireReceiver);
        // Restores the Start mappings that were changed in Start.
        root.GetComponent<InputListener>().unignoreKeyButton("Start", "Escape");
		root.GetComponent<InputListener>().SetEscapeEnabledAsStartMenu(true);
        root.GetComponent<InputListener>().unignoreKeyButton("Start", "Joystick1Button7");

        Destroy(gameObject);
    }

    public void startSlideShow()
    {
        startSlide = true;
    }

    void OnDown()
    {
        OnNextDialogLine();
    }

    void OnNextDialogLine()
    {
        // Input is ignored before the first text and during a marker pause, whose countdown is at
        // most timeToWaitOnEmptyText. The first press finishes a typing text; a later press zeroes
        // the countdown to advance.
        if (currentText != 0 && timeBetweenTextCounter > timeToWaitOnEmptyText)
        {
            if (textPivot.transform.Find((currentText - 1) + "").GetComponent<AnimatedText>()
                .isAnimating(textPivot.transform.Find((currentText - 1) + "").GetComponent<TextMesh>()))
            {
                textPivot.transform.Find((currentText - 1) + "").GetComponent<AnimatedText>()
                    .skipAnimation(textPivot.transform.Find((currentText - 1) + "").GetComponent<TextMesh>());
            } else if (startSlide && skippable)
            {
                timeBetweenTextCounter = 0;
                // Blocks further early advances until canSkip runs.
                skippable = false;
            }
        }
    }

    private void canSkip() {
        // Re-enables the early advance that OnNextDialogLine turns off after each use.
        skippable = true;
    }

    private void ActivateDialogCursor()
    {
        dialogCursor.GetComponent<Animator>().SetBool("Active", true);
    }

    private void DeactivateDialogCursor()
    {
        dialogCursor.GetComponent<Animator>().SetBool("Active", false);
    }

    private void OnStartButton()
    {
        OnCancel();
    }

    void OnCancel()
    {
        if (startSlide && !unskipable)
        {
            // Clearing startSlide freezes Update while the confirm menu is open.
            startSlide = false;

            GameObject newMenu = (GameObject)Instantiate(skipMenu, transform.position, transform.rotation);
            newMenu.transform.parent = root.transform;
            // The menu sits one unit lower on z than this object.
            newMenu.transform.localPosition += new Vector3(0f, 0f, -1f);

            newMenu.GetComponent<ConfirmMenu>().noMethod = cancelSkip;
            newMenu.GetComponent<ConfirmMenu>().yesMethod = skipSlideShow;

            root.SendMessage("setFocus", newMenu);
        }
    }

    /// <summary>
    /// Resumes the slideshow and gives focus back to it.
    /// </summary>
    void cancelSkip()
    {
        startSlide = true;
        root.SendMessage("setFocus", gameObject);
    }

    void skipSlideShow()
    {
        startSlide = true;
        // With skipScene set and the countdown at zero, the next Update takes the closing branch
        // at once.
        skipScene = true;
		
        timeBetweenTextCounter = 0;

        root.SendMessage("setFocus", objectToReturn);
    }
}
}
