/*
 * While visible, fires the Heal animation every healROF seconds. The action animation event then
 * broadcasts activateHealFX with healPower to Root and all its descendants, reaching any HealFX
 * among them.
 */
using UnityEngine;

public class HealerImp : MonoBehaviour {

    public float healROF;
    public int healPower;

    private GameObject root;
    private float healROFCounter;

	// Use this for initialization
	void Start () {
        root = GameObject.Find("Root");
        healROFCounter = healROF;
	}
	
	// Update is called once per frame
	void Update () {
		if(GetComponent<Renderer>().isVisible)
        {
            // The timer pauses while the imp is off screen.
            healROFCounter -= Time.deltaTime;
            if(healROFCounter <= 0)
            {
                GetComponent<Animator>().SetTrigger("Heal");
                healROFCounter = healROF;
            }
        }
	}

    private void OnActionAnimationEvent()
    {
        root.BroadcastMessage("activateHealFX", healPower, SendMessageOptions.DontRequireReceiver);
    }

    private void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Imp_Death", this.gameObject);
        }
    }
}
