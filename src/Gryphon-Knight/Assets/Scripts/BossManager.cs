using UnityEngine;
using System.Collections.Generic;

// Sits on a boss pivot (FrogmothPivot, the final stage's shadow) and knows which of its bosses is fought now
public class BossManager : MonoBehaviour {

	// Bosses of this pivot, in the order they are fought
	public List<GameObject> bosses = new List<GameObject>();

	private int currentBoss = 0;

	public GameObject getCurrentBoss()
	{
		return bosses[currentBoss];
	}

	// Passes a cutscene call on to the current boss's actor
	private void activateBossActor(string method)
	{
		getCurrentBoss().SendMessage(method);
	}

	// Removes the current boss (and, through destroyedByBossManager, what belongs to it) and brings in the next
	private void nextBoss()
	{
		GameObject boss = getCurrentBoss();
		boss.SendMessage("destroyedByBossManager", SendMessageOptions.DontRequireReceiver);
		Destroy(boss);

		currentBoss++;
		if (currentBoss < bosses.Count)
		{
			getCurrentBoss().SetActive(true);
		}
	}
}
