using UnityEngine;

public class IfritBody : MonoBehaviour
{
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnHit()
    {
        transform.parent.SendMessage("OnBodyHit",SendMessageOptions.DontRequireReceiver);
        GetComponent<Enemy.Enemy>().HP +=1;
    }
}
