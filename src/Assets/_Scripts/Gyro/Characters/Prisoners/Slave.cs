/*
 * Runs a prisoner that is freed by OnBCCageOpen: that sets it free, plays its steps sound when
 * visible, adds its id to the saved Compendium and EnemyKills records, and triggers Freedom. Once
 * free, Update walks it each frame, and when no camera renders it, stops the steps sound and
 * destroys it half a second later.
 */
using UnityEngine;
using MelteLor;

public class Slave : MonoBehaviour
{	
	public float speed;
	public string id;

	private bool free;

	private GameObject root;
	
	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(free)
		{
			// The sign of the world scale picks the direction: lossyScale.x of 1 moves left at
			// speed, and -1 moves right.
			GetComponent<Rigidbody2D>().velocity = new Vector2(-speed * transform.lossyScale.x, 0);
			if(!GetComponent<Renderer>().isVisible)
			{
				root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().stopSFX("Prisioner_Steps");
				Destroy (gameObject, 0.5f);
			}
		}
	}
	void OnBCCageOpen()
	{
		free = true;
		if(GetComponent<Renderer>().isVisible){
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Prisioner_Steps",this.gameObject);
		}
		if(id != "") {
			// The HashSet drops duplicates, so freeing the same id twice stores it once.
			var compendium = new System.Collections.Generic.HashSet<string>(GameState.GetStringArray("Compendium"));
			compendium.Add(id);

			checkBestiaryStats();
		
			GameState.SetStringArray("Compendium", new System.Collections.Generic.List<string>(compendium).ToArray());
		}
		
		GetComponent<Animator>().SetTrigger("Freedom");
	}

	private void checkBestiaryStats()  {
		string[] enemyKillsList = GameState.GetStringArray("EnemyKills");
		for(int i = 0; i < enemyKillsList.Length; i++) {
			if(enemyKillsList[i].Contains(id)) {
				// Entries are "name:count". The first entry that contains id goes up by one, so
				// "X:3" becomes "X:4". If none matches, "id:1" is appended.
				int kills = int.Parse(enemyKillsList[i].Split(':')[1]) + 1;
				enemyKillsList[i] = enemyKillsList[i].Split(':')[0] + ":" + kills;
				GameState.SetStringArray("EnemyKills",enemyKillsList);
				return;
			}
		}

		var killsList = new System.Collections.Generic.List<string>(GameState.GetStringArray("EnemyKills"));
		killsList.Add(id + ":1");
		GameState.SetStringArray("EnemyKills",killsList.ToArray());
	}

}
