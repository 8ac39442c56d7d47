using MelteLor;
using UnityEngine;

public class Pegasus : MonoBehaviour
{
    
    private GameObject root;

    // Start is called before the first frame update
    void Start()
    {
        root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void pegasusReleased()
    {
        GetComponent<Animator>().SetTrigger("Release");
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Zafira_ChainBreak", this.gameObject);
        }
    }
}
