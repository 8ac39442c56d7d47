/*
 * Opens a gate when its node is reached. OnBCEnterNode matches the node, starts the Open animation
 * and sets waitForEvent. Animation events then start a camera shake and the door sound, and
 * finally stop both, start the final music and unlock the node.
 */
using UnityEngine;

public class FinalStageDoor : MonoBehaviour
{
    public Node node;
    public MainCameraBahavior mainCamera;
    private GameObject root;

    // Use this for initialization
    void Start()
    {
        this.root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnBCEnterNode(Node nodeReached)
    {
        if (nodeReached == this.node)
        {
            this.GetComponent<Animator>().SetTrigger("Open");
            // Cleared again only by the unlockNode call in OnOpenAnimationEvent.
            this.node.waitForEvent = true;
        }
    }

    private void OnOpenGateAnimationEvent()
    {
        // The shake keeps running until stopShake in OnOpenAnimationEvent.
        this.mainCamera.shakeInfinity(0.4f);
        this.root.GetComponent<MelteLor.SFXManager>().playSound("RockDoor_Open", this.gameObject, true);
    }

    private void OnOpenAnimationEvent()
    {
        // Start final Music
        this.root.GetComponent<MelteLor.SFXManager>().playMusic("FinalStage_Music_Intro", false);

        // Stop Door SFX
        this.root.GetComponent<MelteLor.SFXManager>().stopSFX("RockDoor_Open", this.gameObject);
        // The same finish sound is also played by OnFinishOpeningDoorSFX.
        this.root.GetComponent<MelteLor.SFXManager>().playSound("RockDoor_OpenFinish", this.gameObject);

        this.node.unlockNode();

        this.mainCamera.stopShake();
    }

    void OnRuneLightSFX()
    {
        this.root.GetComponent<MelteLor.SFXManager>().playSound("Entrance_RuneLight", this.gameObject);
    }

    void OnFinishOpeningDoorSFX()
    {
        this.root.GetComponent<MelteLor.SFXManager>().playSound("RockDoor_OpenFinish", this.gameObject);
    }
}
