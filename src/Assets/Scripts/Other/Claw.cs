using UnityEngine;

public class Claw : MonoBehaviour {

    private int currentHP;

	// Use this for initialization
	void Start ()
    {
        this.currentHP = this.GetComponent<Enemy.Enemy>().HP;
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    private void OnHit()
    {
        int damageDone = this.currentHP - this.GetComponent<Enemy.Enemy>().HP;
        this.currentHP = this.GetComponent<Enemy.Enemy>().HP;
        this.transform.parent.GetComponent<Enemy.Enemy>().takeDamage(damageDone, this.gameObject);
    }
}
