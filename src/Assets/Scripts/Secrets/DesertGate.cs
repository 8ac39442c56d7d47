/*
 * Opens a secret desert gate between two path nodes once OpenDesertGates has been received.
 * Reaching node opens travel in the chosen direction between node and otherNode and starts the
 * open animation, an endless camera shake and the opening sound. Reaching fastUnlock only plays
 * the animation. When the animation ends, OnOpenAnimationEnd swaps the sounds, unlocks node and
 * stops the shake.
 */
using UnityEngine;
using MelteLor;
public class DesertGate : MonoBehaviour
{
    public Node node;
    public Node otherNode;
    public Node fastUnlock;
    public bool openLeft;
    public MainCameraBahavior mainCamera;
    bool open = false;
    GameObject root;
    // Use this for initialization
    void Start()
    {
        root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OpenDesertGates()
    {
        open = true;
    }

    void OnBCEnterNode(Node nodeReached)
    {
        if (nodeReached == node && open)
        {
            node.waitForEvent = true;
            if (openLeft)
            {
                nodeReached.canGoLeft = true;
                otherNode.canGoRight = true;
            } else
            {
                nodeReached.canGoRight = true;
                otherNode.canGoLeft = true;
            }

            GetComponent<Animator>().SetTrigger("Open");
            mainCamera.shakeInfinity(0.4f, Players.Both);
            
            root.GetComponent<SFXManager>().playSound("SecretGate_Open", gameObject);
            // Clearing open means each OpenDesertGates leads to only one opening.
            open = false;
        }
        if(nodeReached == fastUnlock && open)
        {
            GetComponent<Animator>().SetTrigger("Open");
            open = false;
        }
    }
    void OnOpenAnimationEnd()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("SecretGate_OpenFinish", gameObject);
        root.GetComponent<MelteLor.SFXManager>().stopSFX("SecretGate_Open");
        node.unlockNode();
        mainCamera.stopShake();
    }
}
