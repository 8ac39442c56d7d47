/*
 * Runs a boss that, once startFight activates it, cycles each frame between choosing a move,
 * winding up an attack and charging back and forth across the screen. Update dispatches on
 * attackKind. chooseMove counts movesToCharge down so that several plain attacks come before a
 * charge, and it sends foot soldiers while one plain move is still left. spawnVikings places
 * riders on two boats in waves whenever isAnyVikingAlive finds every boat slot empty, and archers
 * learn when they may shoot through broadcast messages. checkDefeat counts deaths after the last
 * wave, and OnDeath records the win in GameState.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;

public class WarElephant : MonoBehaviour
{
	/// <summary>
	/// CHARGE_KNIGHT is set only by waitKnight and has no case in Update, so while it holds the
	/// elephant neither chooses moves nor charges until OnKnightHit resets the state.
	/// </summary>
	private enum AttackTypes {
		NO_ATTACK,
		ATTACK1,
		ATTACK2,
		PREPARING_CHARGE,
		CHARGE,
		CHARGE_KNIGHT
	};
	
	/// <summary>
	/// Seconds between the end of one attack and the next move choice; attack reloads ROFCounter
	/// from it.
	/// </summary>
	public float ROF = 5;
	public float timePreparingAttack = 2;
	public float timePreparingCharge = 2;

	/// <summary>
	/// Bounds for the random count of moves before a charge; Unity's integer Random.Range excludes
	/// the upper bound, so 5 and 10 give 5 to 9.
	/// </summary>
	public int minimumMovesToCharge = 5;
	public int maximumMovesToCharge = 10;

	public float chargeSpeed = 3;
	/// <summary>
	/// Number of off-screen turnarounds a charge makes before it may stop; spawnVikings raises it
	/// to 4 when the wave numbered numberOfWaves - 1 finishes spawning.
	/// </summary>
	public int chargeAmmount = 2;

	/// <summary>
	/// Archers use entry 0 on wave 1 and entry 1 afterwards, and shielded riders use entry 1 +
	/// currentWave, so the list needs at least currentWave + 2 entries.
	/// </summary>
	public List<GameObject> vikingModels = new List<GameObject>();
	public float intervalBetweenVikings = 0.3f;

	public int numberOfWaves = 3;

	public float vikinTimeToReachPosition = 1;
	public float timeArchersTakeToShoot = 1;

	public KnightGroup knights;
	/// <summary>
	/// The maximum caps how many foot soldiers count as alive at once, as tracked in
	/// vikingSoldierCount.
	/// </summary>
	public int minVikingSoldierSpawned = 3;
	public int maxVikingSoldierSpawned = 5;

	public GameObject vikingSoldierModel;
	public GameObject explosionFX;

	public MainCameraBahavior mainCamera;

	/// <summary>
	/// Set when the charge has passed the start position; the next off-screen frame with it set
	/// flips the facing and uses up one pass.
	/// </summary>
	bool turnAround = false;
	Vector3 initialPosition;
	int movesToCharge = 0;
	float ROFCounter = 0;
	float timePreparingAttackCounter = 0;
	GameObject root;
	bool activated = false;
	AttackTypes attackKind = AttackTypes.NO_ATTACK;
	int attackPercentage = 0;
	/// <summary>
	/// Passes left in the current charge; each off-screen flip decrements it.
	/// </summary>
	int chargeAmmountCounter = 0;

	Vector3 vikingSoldierSpawnPoint;
	/// <summary>
	/// Foot soldiers spawned and not yet reported dead through VikingSoldierDeath.
	/// </summary>
	int vikingSoldierCount = 0;

	GameObject topBoatSpawnPoint;
	GameObject botBoatSpawnPoint;

	bool shouldSpawnVikings = false;
	float intervalBetweenVikingsCounter = 0;
	/// <summary>
	/// Next boat slot index to fill, counting down from the last child to 0; below 0 means that
	/// boat is full.
	/// </summary>
	int vikingBottomCounter = 0;
	int vikingTopCounter = 0;
	int currentWave = 0;
	/// <summary>
	/// Rider deaths reported to checkDefeat once all waves are done.
	/// </summary>
	int deathCountLastWave = 0;
	/// <summary>
	/// Set when the last rider dies mid-charge, so OnDeath waits until the charge stops.
	/// </summary>
	bool chargeKill = false;

	/// <summary>
	/// Total slot count of both boats, which is the number of last-wave deaths checkDefeat needs.
	/// </summary>
	int quantityOfSpawnPoints = 0;
	/// <summary>
	/// Countdown after a wave is placed; reaching zero lets the archers shoot.
	/// </summary>
	float timeToShoot = 0;

	void Start()
	{
		root = GameObject.Find ("Root");
		movesToCharge = UnityEngine.Random.Range (minimumMovesToCharge, maximumMovesToCharge);
		initialPosition = this.transform.position;
		vikingSoldierSpawnPoint = GameObject.Find ("VikingSoldiersSpawnPoint").transform.position;

		topBoatSpawnPoint = transform.Find("BackTopBoat/SpawnPointTop").gameObject;
		botBoatSpawnPoint = transform.Find("BackBottomBoat/SpawnPointBottom").gameObject;
		intervalBetweenVikingsCounter = intervalBetweenVikings;
		// Slots are filled from the highest index down, so the counters start at the last child.
		vikingTopCounter = topBoatSpawnPoint.transform.childCount - 1;
		vikingBottomCounter = botBoatSpawnPoint.transform.childCount - 1;
		currentWave = 0;
		quantityOfSpawnPoints += topBoatSpawnPoint.transform.childCount;
		quantityOfSpawnPoints += botBoatSpawnPoint.transform.childCount;

		// Archers stay silent until startFight allows shooting.
		transform.BroadcastMessage("allowedToShoot", false, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (activated) {
			switch(attackKind) {
			case AttackTypes.NO_ATTACK:
				chooseMove();
				break;
			case AttackTypes.ATTACK1: 
			case AttackTypes.ATTACK2:
			case AttackTypes.PREPARING_CHARGE:
				attack();
				break;
			case AttackTypes.CHARGE:
				updateCharge();
				break;
			}

			if (shouldSpawnVikings) {
				spawnVikings();
			} 

			// Only positive values are counted, so the release broadcasts fire once per wave.
			if (timeToShoot > 0) 
			{
				timeToShoot -= Time.deltaTime;
				if (timeToShoot <= 0) 
				{
					transform.BroadcastMessage("allowedToShoot", true, SendMessageOptions.DontRequireReceiver);
					transform.BroadcastMessage("shootInTime", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// Overrides the wind-up countdown with timePreparingCharge; attack keeps counting it down, so
	/// a call during PREPARING_CHARGE sets how long the charge waits.
	/// </summary>
	public void charge()
	{
		timePreparingAttackCounter = timePreparingCharge;
	}

	public void chargeKnight()
	{
		this.GetComponent<Animator>().SetTrigger("KnightHit");
		movesToCharge = UnityEngine.Random.Range (minimumMovesToCharge, maximumMovesToCharge);
	}

	public void waitKnight()
	{
		attackKind = AttackTypes.CHARGE_KNIGHT;
	}

	void attack()
	{
		// Runs for both plain attacks and the charge wind-up; ROFCounter is reloaded only when the
		// wind-up ends, so chooseMove waits ROF seconds after the attack fires.
		timePreparingAttackCounter -= Time.deltaTime;

		if (timePreparingAttackCounter < 0) {
			switch(attackKind) {
			case AttackTypes.ATTACK1: 
				GetComponent<Animator> ().SetTrigger ("Attack1");
				attackKind = AttackTypes.NO_ATTACK;
				break;
			case AttackTypes.ATTACK2:
				GetComponent<Animator> ().SetTrigger ("Attack2");
				attackKind = AttackTypes.NO_ATTACK;
				break;
			case AttackTypes.PREPARING_CHARGE:
				GetComponent<Animator> ().SetTrigger ("Charge");
				// The endless shake lasts through the charge until updateCharge calls stopShake.
				mainCamera.shakeInfinity(0.5f, Players.Both);
				turnAround = true;
				movesToCharge = UnityEngine.Random.Range (minimumMovesToCharge, maximumMovesToCharge);
				chargeAmmountCounter = chargeAmmount;
				attackKind = AttackTypes.CHARGE;
				break;
			}
			ROFCounter = ROF;
		}
	}

	void chooseMove()
	{
		ROFCounter -= Time.deltaTime;

		// ROFCounter is not reloaded here; it stays below zero during the wind-up, and attack
		// resets it.
		if (ROFCounter < 0) {
			timePreparingAttackCounter = timePreparingAttack;

			// With movesToCharge 5, choices one to five are plain attacks (soldiers are sent on
			// the fourth, when it drops to 1), and the sixth, at 0, prepares the charge. Range(0,
			// 100) below 50 gives each plain attack an even chance.
			if (movesToCharge != 0) {
				attackPercentage = UnityEngine.Random.Range (0, 100);

				if (attackPercentage < 50) {
					this.GetComponent<Animator> ().SetTrigger ("PrepareAttack1");
					attackKind = AttackTypes.ATTACK1;
				} else {
					this.GetComponent<Animator> ().SetTrigger ("PrepareAttack2");
					attackKind = AttackTypes.ATTACK2;
				}
			} else {
				this.GetComponent<Animator> ().SetTrigger ("PrepareCharge");
				attackKind = AttackTypes.PREPARING_CHARGE;
				// Archers stop shooting for the whole charge; they are allowed again when it stops
				// or a knight hits.
				transform.BroadcastMessage("allowedToShoot", false, SendMessageOptions.DontRequireReceiver);
				root.BroadcastMessage("BCElephantPreparingCharge", this, SendMessageOptions.DontRequireReceiver);
			}

			// After the charge choice this goes to -1, and attack replaces it with a new random
			// count before chooseMove runs again.
			movesToCharge--;
			if( movesToCharge == 1 ) {
				spawnSoldierVikings ();
			}
		}
	}

	void updateCharge ()
	{
		// Velocity points opposite the x scale, so a scale of 1 moves left at chargeSpeed and -1
		// moves right.
		this.GetComponent<Rigidbody2D> ().velocity = 
			new Vector2(-chargeSpeed * this.transform.localScale.x, 0);

		// While on screen, turnAround becomes true once the start point is passed in the direction
		// of travel. With chargeAmmount 2, the elephant exits left and flips (1 left), crosses
		// back and exits right and flips (0 left), then stops on re-entering once it is left of
		// the start.
		if (this.GetComponent<Renderer> ().isVisible) {
			turnAround = (transform.localScale.x > 0) ? (transform.position.x < initialPosition.x) : (transform.position.x > initialPosition.x);

			if (chargeAmmountCounter <= 0 && transform.position.x < initialPosition.x) {
				this.GetComponent<Rigidbody2D> ().velocity = 
					new Vector2(0, 0);
				this.GetComponent<Animator> ().SetTrigger ("StopCharge");
				this.SendMessage("OnChargeLoopSFXEnd", SendMessageOptions.DontRequireReceiver);
				mainCamera.stopShake();
				transform.BroadcastMessage("allowedToShoot", true, SendMessageOptions.DontRequireReceiver);
				transform.BroadcastMessage("shootInTime", 1f, SendMessageOptions.DontRequireReceiver);
				// isAnyVikingAlive also resets the slot counters and advances currentWave when the
				// boats are empty.
				shouldSpawnVikings = isAnyVikingAlive ();
				// Snaps back exactly to the start so the next charge measures from the same point.
				transform.position = initialPosition;
				attackKind = AttackTypes.NO_ATTACK;
				// A death deferred by checkDefeat during the charge happens here, after the
				// elephant is back at the start.
				if( chargeKill ) 
				{
					OnDeath();
				}
			}
		
		} else if (turnAround) {
			// This local holds the new facing sign and hides the field, which is cleared through
			// this. Facing 1 while right of the start moves the elephant left, back toward it.
			float turnAround = transform.position.x > initialPosition.x ? 1 : -1;
			Vector3 newScale = transform.localScale;
			newScale.x = turnAround;
			transform.localScale = newScale;
			this.turnAround = false;
			chargeAmmountCounter--;
		}
	}

	/// <summary>
	/// Each interval places at most one rider per boat into the slot named by that boat's counter;
	/// the highest slot gets a shielded rider tied to the wave's shield, and the rest get archers.
	/// </summary>
	void spawnVikings()
	{
		intervalBetweenVikingsCounter -= Time.deltaTime;
		if (intervalBetweenVikingsCounter <= 0) {
			int archer = currentWave == 1 ? 0 : 1;
			string shieldName = "";
			// currentWave is at least 1 here, because isAnyVikingAlive advances it before spawning
			// is enabled.
			switch(currentWave) 
			{
			case 1:
				shieldName = "ShieldWeak";
				break;
			case 2:
				shieldName = "ShieldMedium";
				break;
			case 3:
				shieldName = "ShieldStrong";
				break;
			}

			if( vikingBottomCounter >= 0 )
			{
				if( vikingBottomCounter == botBoatSpawnPoint.transform.childCount - 1 )
				{
					GameObject viking = (GameObject) Instantiate(
						vikingModels[1 + currentWave], botBoatSpawnPoint.transform.position, botBoatSpawnPoint.transform.rotation);
					// Slots are looked up by a child name equal to the counter, so slot objects
					// must be named by their index.
					viking.transform.parent = botBoatSpawnPoint.transform.Find("" + vikingBottomCounter).transform;
					viking.GetComponent<VikingElephantRider>().goToParentPosition(vikinTimeToReachPosition);
					viking.GetComponent<VikingElephantRider>().shield = gameObject.transform.Find("BackBottomBoat/" + shieldName).gameObject;
					viking.GetComponent<VikingElephantRider>().elephant = this.gameObject;
				}
				else 
				{
					GameObject viking = (GameObject) Instantiate(
						vikingModels[archer], botBoatSpawnPoint.transform.position, botBoatSpawnPoint.transform.rotation);
					viking.transform.parent = botBoatSpawnPoint.transform.Find("" + vikingBottomCounter).transform;
					viking.GetComponent<VikingElephantRiderArcher>().goToParentPosition(vikinTimeToReachPosition);
					viking.GetComponent<VikingElephantRiderArcher>().elephant = this.gameObject;
				}
				vikingBottomCounter --;
			}
			if( vikingTopCounter >= 0 )
			{
				if( vikingTopCounter == topBoatSpawnPoint.transform.childCount - 1 )
				{
					GameObject viking = (GameObject) Instantiate(
						vikingModels[1 + currentWave], topBoatSpawnPoint.transform.position, botBoatSpawnPoint.transform.rotation);
					viking.transform.parent = topBoatSpawnPoint.transform.Find("" + vikingTopCounter).transform;
					viking.GetComponent<VikingElephantRider>().goToParentPosition(vikinTimeToReachPosition);
					viking.GetComponent<VikingElephantRider>().shield = gameObject.transform.Find("BackTopBoat/" + shieldName).gameObject;
					viking.GetComponent<VikingElephantRider>().elephant = this.gameObject;
				}
				else 
				{
					GameObject viking = (GameObject) Instantiate(
						vikingModels[archer], topBoatSpawnPoint.transform.position, topBoatSpawnPoint.transform.rotation);
					viking.transform.parent = topBoatSpawnPoint.transform.Find("" + vikingTopCounter).transform;
					viking.GetComponent<VikingElephantRiderArcher>().goToParentPosition(vikinTimeToReachPosition);
					viking.GetComponent<VikingElephantRiderArcher>().elephant = this.gameObject;

					// Spawning ends when the top boat's slot 0 is filled, so the archers' shooting
					// delay starts from that rider.
					if( vikingTopCounter == 0 )
					{
						shouldSpawnVikings = false;
						timeToShoot = timeArchersTakeToShoot;
						// With numberOfWaves 3 this holds while wave 2 spawns, so charges from
						// then on make four passes.
						if( currentWave == numberOfWaves - 1 )
						{
							chargeAmmount = 4;
						}
					}

				}
				vikingTopCounter --;
			}

			// The timer restarts only after a spawn step, giving intervalBetweenVikings seconds
			// between riders.
			intervalBetweenVikingsCounter = intervalBetweenVikings;
		}
	}

	/// <summary>
	/// Ends a charge a knight stopped: it clears the state, waits a full ROF before the next move,
	/// re-enables the archers and checks whether a new wave is due.
	/// </summary>
	void OnKnightHit(){
		attackKind = AttackTypes.NO_ATTACK;
		ROFCounter = ROF;

		root.BroadcastMessage ("BCElephantFinishedCharge", SendMessageOptions.DontRequireReceiver);
		transform.BroadcastMessage("allowedToShoot", true, SendMessageOptions.DontRequireReceiver);
		transform.BroadcastMessage("shootInTime", 1f, SendMessageOptions.DontRequireReceiver);
		shouldSpawnVikings = isAnyVikingAlive ();
	}

	void OnKnightHitAnimationEvent()
	{
		mainCamera.shake (0.4f, Players.Both);
	}

	void startFight() 
	{
		root.BroadcastMessage("BCWarElephantStart", SendMessageOptions.DontRequireReceiver);
		transform.BroadcastMessage("allowedToShoot", true, SendMessageOptions.DontRequireReceiver);
		activated = true;
	}

	/// <summary>
	/// Sends one foot soldier per living knight, at least minVikingSoldierSpawned, and cuts the
	/// number so the alive count stays within maxVikingSoldierSpawned. For example, with 2 knights,
	/// minimum 3, maximum 5 and 4 soldiers alive, 3 is cut to 1; with 5 alive, none spawn.
	/// </summary>
	void spawnSoldierVikings()
	{
		int knightsAlive = 0;
		for( int i = 0; i < knights.transform.childCount; i++ )
		{
			if( knights.transform.GetChild(i).GetComponent<Knight>().HP > 0 )
			{
				knightsAlive ++;
			}
		}
		if (knightsAlive < minVikingSoldierSpawned) {
			knightsAlive = minVikingSoldierSpawned;
		}

		if (knightsAlive + vikingSoldierCount > maxVikingSoldierSpawned) {
			knightsAlive = maxVikingSoldierSpawned - vikingSoldierCount;
		}

		vikingSoldierCount += knightsAlive;

		for (int i = 0; i < knightsAlive; i ++)
		{
			GameObject vikingSoldier = (GameObject) Instantiate(
				vikingSoldierModel, vikingSoldierSpawnPoint, transform.rotation);
			vikingSoldier.GetComponent<Enemy.VikingSoldier>().jumpOffScreen = true;
			// Each soldier jumps half a second after the previous one.
			vikingSoldier.GetComponent<Enemy.VikingSoldier>().timeToJump += i * 0.5f;
			vikingSoldier.transform.parent = root.transform;
		}
	}

	/// <summary>
	/// Counts only while the fight is active, so soldiers dying after the boss falls leave the
	/// count alone.
	/// </summary>
	void VikingSoldierDeath()
	{
		if (activated) {
			vikingSoldierCount--;
		}
	}

	/// <summary>
	/// Returns false as soon as any slot still holds a rider. It returns true only when every slot
	/// of both boats is empty, and then also moves to the next wave. The slot counters are reset
	/// either way.
	/// </summary>
	bool isAnyVikingAlive() 
	{
		vikingTopCounter = topBoatSpawnPoint.transform.childCount - 1;
		vikingBottomCounter = botBoatSpawnPoint.transform.childCount - 1;
		foreach (Transform topSpawn in topBoatSpawnPoint.transform) 
		{
			if( topSpawn.childCount > 0 ) 
			{
				return false;
			}
		}
		foreach (Transform topSpawn in botBoatSpawnPoint.transform) 
		{
			if( topSpawn.childCount > 0 ) 
			{
				return false;
			}
		}
		currentWave ++;
		return true;
	}

	/// <summary>
	/// Counts rider deaths only once currentWave reaches numberOfWaves. When the count reaches the
	/// slot total the boss dies at once, or, mid-charge, chargeKill defers the death to the
	/// charge's end, and a pass counter above 2 is cut by 2 (4 becomes 2).
	/// </summary>
	public void checkDefeat()
	{
		if( currentWave >= numberOfWaves ) 
		{
			deathCountLastWave ++;
			if( deathCountLastWave >= quantityOfSpawnPoints )
			{
				if( attackKind != AttackTypes.CHARGE ) 
				{
					OnDeath();
				} 
				else 
				{
					chargeKill = true;
					if( chargeAmmountCounter > 2 ) 
					{
						chargeAmmountCounter -= 2;
					}
				}
			}
		}
	}

	void OnDestructionFXAnimationEvent()
	{
		Instantiate(explosionFX, transform.Find("FXPivot1").transform.position, transform.rotation);
		Instantiate(explosionFX, transform.Find("FXPivot2").transform.position, transform.rotation);
	}

	void OnDeath()
	{
		// WarElephantActor plays the death sound from this message.
		this.SendMessage("OnDeathActor", SendMessageOptions.DontRequireReceiver);
		activated = false;
		// Keeps sliding in its facing direction at two thirds of charge speed during the death
		// animation.
		GetComponent<Rigidbody2D>().velocity = 
			new Vector2(-(chargeSpeed * 2/3) * this.transform.localScale.x, 0);
		transform.GetComponent<Animator>().SetTrigger("Death");
		GetComponent<Collider2D>().enabled = false;
		foreach(Collider2D col in transform.GetComponentsInChildren<Collider2D>())
		{
			col.enabled = false;
		}
		root.BroadcastMessage ("OnBlink", new object[4] { 0f, .2f, .4f, .5f });
		// Time.timeScale outlasts this object; Bestiary sets it back to 1 on load.
		Time.timeScale = 0.3f;
		root.BroadcastMessage("OnBCWarElephantDefeated", SendMessageOptions.DontRequireReceiver);

		// A HashSet keeps the compendium free of duplicate entries across repeated wins.
		HashSet<string> compendium = new HashSet<string>(GameState.GetStringArray("Compendium"));
		compendium.Add ("WarElephantBossBeaten");
		GameState.SetStringArray ("Compendium", new List<string>(compendium).ToArray());
		setBestiaryStats();
		root.BroadcastMessage ("startCutscene", "WarElephant02");
		Achievement.unlockAchievement(AchievementConstants.AC_WAR_STAGE_PART_1);
		// The no-hit achievement needs a difficulty above 0 and no hit recorded in IsHit, which is
		// then cleared for the next attempt.
		if (!GameState.GetBool ("IsHit") && GameState.GetInt ("CurrentDifficulty") > 0) {
			Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_WAR_STAGE_PART_1);
		}
		GameState.SetBool ("IsHit", false);
	}

	/// <summary>
	/// Entries are name:count strings; an existing entry has its count raised
	/// (WarElephantBossBeaten:2 becomes WarElephantBossBeaten:3), otherwise WarElephantBossBeaten:1
	/// is appended.
	/// </summary>
	void setBestiaryStats()
	{
		string[] kills = GameState.GetStringArray("EnemyKills");
		for( int i = 0; i < kills.Length; i ++ )
		{
			if( kills[i].Contains("WarElephantBossBeaten") )
			{
				int currentValue = int.Parse(kills[i].Split(':')[1]) + 1;
				kills[i] = kills[i].Split(':')[0] + ":" + currentValue;
				GameState.SetStringArray ("EnemyKills", kills);
				return;
			}
		}
		List<string> newKills = new List<string>(GameState.GetStringArray("EnemyKills"));
		newKills.Add("WarElephantBossBeaten:1");
		GameState.SetStringArray ("EnemyKills", newKills.ToArray());
	}
}
