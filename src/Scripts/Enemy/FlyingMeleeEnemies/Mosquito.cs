using UnityEngine;
using MelteLor;


namespace Enemy {
  public class Mosquito : MonoBehaviour {
    GameObject root;
  
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Mosquito_Death", gameObject);
        }
    }
  }
}
