/*
 * Sets the Animator's Active flag when a reported HP is at or below HPtreshold multiplied by the
 * knight's damageRatio, and clears it otherwise.
 */
using UnityEngine;

public class DangerIndicator : MonoBehaviour {

    public int HPtreshold = 1;

    void Start () {
	}
	
	void Update () {
	}

    void BCHPUpdate(int HP)
    {
        if(HP <= HPtreshold * GryphonKnight.GryphonKnight.instance.damageRatio)
        {
            GetComponent<Animator>().SetBool("Active", true);
        }
        else
        {
            GetComponent<Animator>().SetBool("Active", false);
        }
    }

}
