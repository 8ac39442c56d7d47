/*
 * Heals the enemy it is attached to when the activateHealFX message arrives, capping HP at the
 * value read in Start. A heal plays the Activate animation, raises HP, calls updateDivinationHP,
 * sends OnHeal to the parent and briefly tints all the parent's renderers with healColor.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealFX : MonoBehaviour {

    public Color healColor;

    private int maxHP;
    private GameObject root;

	// Use this for initialization
	void Start () {
        maxHP = transform.parent.GetComponent<Enemy.Enemy>().HP;
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void activateHealFX(int healPower)
    {
        // Dead enemies and enemies at full HP are skipped; for example, maxHP 10, HP 8 and
        // healPower 5 give 13, which is clamped to 10.
        if (transform.parent.GetComponent<Enemy.Enemy>().HP > 0 && transform.parent.GetComponent<Enemy.Enemy>().HP < maxHP)
        {
            GetComponent<Animator>().SetTrigger("Activate");
            transform.parent.GetComponent<Enemy.Enemy>().HP += healPower;
            transform.parent.GetComponent<Enemy.Enemy>().updateDivinationHP();
            if (transform.parent.GetComponent<Enemy.Enemy>().HP > maxHP)
            {
                transform.parent.GetComponent<Enemy.Enemy>().HP = maxHP;
            }
            transform.parent.SendMessage("OnHeal", SendMessageOptions.DontRequireReceiver);
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("ImpGreen_Heal", this.gameObject);
            }
            MelteLor.FX.TimedGlow.instance.glow(new List<Renderer>(transform.parent.GetComponentsInChildren<Renderer>()), healColor, 0.3f);
        }
    }
}
