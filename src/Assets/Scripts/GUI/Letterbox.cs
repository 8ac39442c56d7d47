using UnityEngine;

namespace GUI
{
    //This script is used by the Letterbox UI, whether UI letter-box bars at screen's top and bottom are shown or not.
    //It sends a message to the Root game object when animation ends and Letterbox becomes totally visible or invisible.
    public class Letterbox : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnLetterboxIn()
        {
            GetComponent<Animator>().SetTrigger("In");
        }

        void OnLetterboxOut()
        {
            GetComponent<Animator>().SetTrigger("Out");
        }

        void OnLetterboxInAnimationEnd()
        {
            root.BroadcastMessage("OnLetterboxInFinish", SendMessageOptions.DontRequireReceiver);
        }

        void OnLetterboxOutAnimationEnd()
        {
            root.BroadcastMessage("OnLetterboxOutFinish", SendMessageOptions.DontRequireReceiver);
        }

        GameObject root;
    }
}
