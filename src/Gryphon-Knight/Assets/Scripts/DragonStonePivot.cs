/*
 * Counts the stones that send stoneArrived. When the count reaches zero, it notifies the current
 * boss's KnightShadowActor, sends activateTrigger to Root and activateBossActor to shadow, then
 * destroys itself after 0.5 s. riseStones starts every child stone with a broadcast.
 */
using UnityEngine;

public class DragonStonePivot : MonoBehaviour {

	/// <summary>
	/// Must match the number of stones that will report, because the follow-up runs only when the
	/// count lands exactly on zero.
	/// </summary>
	private int stoneCount = 9;
	public GameObject shadow;
	private GameObject root;

	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	private void riseStones()
	{
		BroadcastMessage("riseDragonStones" , SendMessageOptions.DontRequireReceiver);
	}

	private void stoneArrived()
	{
		stoneCount--;
		if(stoneCount == 0)
		{
			allStonesArrived();
		}
	}
	
	private void allStonesArrived()
	{
		shadow.GetComponent<BossManager>().getCurrentBoss().GetComponent<KnightShadowActor>().dragonStonesArrived();
		root.SendMessage("activateTrigger" , "allStonesArrived");
		shadow.SendMessage("activateBossActor" , "stopShake");
		Destroy(gameObject , 0.5f);
	}
}
