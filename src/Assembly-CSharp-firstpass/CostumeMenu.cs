/*
 * Lets the player cycle through knight costume prefabs, shows the selected one under the showcase
 * and stores its index under the KnightSkin game-state key. Start reads the stored index and
 * builds the preview. OnLeft and OnRight wrap the index, flash the pressed arrow's sprite and call
 * changeCostume. Update restores both arrow sprites once TIME_TO_DEACTIVATE_ARROW seconds of real
 * time have passed since the last press. OnConfirm saves state, hands focus back to lastMenu and
 * destroys the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using MelteLor;


public class CostumeMenu : MonoBehaviour
{
    /// <summary>
    /// Measured against unscaled real time, so the arrow flash still clears when the time scale is
    /// zero.
    /// </summary>
    public static readonly float TIME_TO_DEACTIVATE_ARROW = .2f;
	public List<GameObject> costumes = new List<GameObject>();
	public GameObject lastMenu;
	public Sprite activationLeftArrowSprite;
	public Sprite activationRightArrowSprite;
	private GameObject root;
    private int currentCostume;
    private Transform costumePivot;
    private Transform arrowsPivot;
    private Transform headerPivot;
    private float currentTime;
    private Sprite defaultLeftArrowSprite;
    private Sprite defaultRightArrowSprite;



    // Use this for initialization
    void Start()
    {
		root = GameObject.Find("Root");
		transform.parent = root.transform;
		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
        costumePivot = transform.Find("CostumeMenuShowcase/Buttons");
        arrowsPivot = transform.Find("SkinNameBox/Buttons");
        headerPivot = transform.Find("CostumeMenuShowcase/Header");

        GameState.AddPermanentKeys(new string[] {"KnightSkin"},new GameState.KeyType[]{GameState.KeyType.INT});
        // The stored index is used as is, so it must lie within costumes and match a CostumeN
        // child of the header.
        currentCostume = GameState.GetInt("KnightSkin", 0);
        changeCostume();
        // The resting sprites are read from the arrows as they stand at start, before any press
        // swaps them.
        defaultLeftArrowSprite = arrowsPivot.Find("Left").GetComponent<SpriteRenderer>().sprite;
        defaultRightArrowSprite = arrowsPivot.Find("Right").GetComponent<SpriteRenderer>().sprite;
    }

    void Update() {
        if ((Time.realtimeSinceStartup - currentTime) > TIME_TO_DEACTIVATE_ARROW) {
            arrowsPivot.Find("Right").GetComponent<SpriteRenderer>().sprite = defaultRightArrowSprite;
            arrowsPivot.Find("Left").GetComponent<SpriteRenderer>().sprite = defaultLeftArrowSprite;
        }
    }

    void OnLeft() {
        currentTime = Time.realtimeSinceStartup;
        arrowsPivot.Find("Right").GetComponent<SpriteRenderer>().sprite = defaultRightArrowSprite;
        arrowsPivot.Find("Left").GetComponent<SpriteRenderer>().sprite = activationLeftArrowSprite;


        currentCostume--;
        if (currentCostume < 0) {
            // Wraps backwards: with 3 costumes, 0 goes to 2.
            currentCostume = costumes.Count - 1;
        }
        changeCostume();
    }
    void OnRight() {
        currentTime = Time.realtimeSinceStartup;
        arrowsPivot.Find("Left").GetComponent<SpriteRenderer>().sprite = defaultLeftArrowSprite;
        arrowsPivot.Find("Right").GetComponent<SpriteRenderer>().sprite = activationRightArrowSprite;
        currentCostume++;
        // With 3 costumes, 2 wraps to 0.
        if (currentCostume > costumes.Count - 1) {
            currentCostume = 0;
        }
        changeCostume();
    }
    void OnConfirm() {
		root.SendMessage("setFocus",lastMenu);
		lastMenu.SendMessage("reactivateLabels",SendMessageOptions.DontRequireReceiver);
        GameState.Save();
        Destroy(gameObject);
    }

    void changeCostume() {
        if (costumePivot.childCount > 0) {
            // Only the first child is removed, because each call parents one preview instance
            // here. Destroy is deferred to the end of the frame, so the old preview briefly exists
            // alongside the new one.
            Destroy(costumePivot.GetChild(0).gameObject);
        }
        foreach (MeshRenderer child in headerPivot.GetComponentsInChildren<MeshRenderer>()) {
            child.enabled = false;
        }
        // Headers are found by name: index 2 needs a child named Costume2.
        headerPivot.Find("Costume" + currentCostume).GetComponent<MeshRenderer>().enabled = true;
        GameObject costume = Instantiate(costumes[currentCostume], costumePivot.position, transform.rotation);
        costume.transform.parent = costumePivot;
        // The index is stored on every change, but GameState.Save is called only in OnConfirm.
        GameState.SetInt("KnightSkin", currentCostume);
    }


}
