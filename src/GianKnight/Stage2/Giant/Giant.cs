/*
 * Runs the giant boss as a state machine. While the fight is on, Update dispatches on attackKind.
 * chooseMove waits out the fire-rate timer and picks either a spear thrust or a trap. The spear
 * and trap steps start an arm animation and park in WAITING_ANIMTION until the arm's animation
 * events call allowArmRotation, allowArmReturn or trapActive to move it on. OnHit hides armour
 * pieces as HP drops past thresholds. OnDeath switches to PREPARE_TO_DIE, which re-centres the arm
 * and then runs OnDeathAnimation once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Giant : MonoBehaviour {

	/// <summary>
	/// WAITING_ANIMTION and DEAD have no case in Update, so the boss stays idle in them until an
	/// animation event or death changes attackKind.
	/// </summary>
	private enum AttackTypes{NO_ATTACK, SPEAR_PREPARE, SPEAR, SPEAR_RETURN,TRAP, WAITING_ANIMTION, PREPARE_TO_DIE, DEAD}

	public int minimumMovesToTrap = 3;
	public int maximumMovesToTrap = 5;
	public float ROF;

	public float spearDelay;
	public float maxSpearAngle;
	public float minSpearAngle;
	public float armAngleSpeed;
	public float spearAngleThreshold;
	public float knightCenterOffsetY;
	public GameObject loseLegFX;
	public GameObject loseChestArmorFX;
	public GameObject loseHelmetFX;

	private float ROFCounter;
	private float spearDelayCounter;

	private GameObject root;

	private bool fightStart;

	private GameObject arm;
	private GameObject shield;

	private int movesToTrap;

	/// <summary>
	/// trapActive picks one entry at random, and its six delays go one each to the children Traps/0
	/// to Traps/5.
	/// </summary>
	public List<delayTrapTime> trapPatterns = new List<delayTrapTime> ();

	[System.Serializable]
	public class delayTrapTime {
		public float delay0;
		public float delay1;
		public float delay2;
		public float delay3;
		public float delay4;
		public float delay5;
	}

	/// <summary>
	/// Integer thirds of the HP below full, for example HP 31 gives 10, so the legs go below 20 and
	/// the chest armour below 10. lastThreshold starts at full HP so the first drop can trigger.
	/// </summary>
	private int damageThreshold;
	private int lastThreshold;
	private bool dead;

	private AttackTypes attackKind;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");

		arm = transform.Find ("Arm_Pivot/Rotation_Pivot").gameObject;
		shield = transform.Find ("Shield").gameObject;

		ROFCounter = ROF;

		// Starting at 1 makes the first move a spear thrust and the second a trap.
		movesToTrap = 1;

		damageThreshold = (GetComponent<Enemy.Enemy>().HP - 1)/3;
		lastThreshold = GetComponent<Enemy.Enemy>().HP;
	}
	
	// Update is called once per frame
	void Update () {
		if (fightStart) {
			switch (attackKind) {
			case AttackTypes.NO_ATTACK:
				chooseMove ();
				break;
			case AttackTypes.SPEAR_PREPARE:
				spearPrepare ();
				break;
			case AttackTypes.SPEAR:
				spearAttack ();
				break;
			case AttackTypes.SPEAR_RETURN:
				spearReturn ();
				break;
			case AttackTypes.TRAP:
				trapAttack ();
				break;
			case AttackTypes.PREPARE_TO_DIE:
				prepareToDie ();
				break;
			}
		}
	}

	void chooseMove(){
		ROFCounter -= Time.deltaTime;

		// chooseMove does not reset the timer itself; spearPrepare resets it to ROF and trapAttack
		// to twice ROF.
		if (ROFCounter < 0) {
			if (movesToTrap > 0) {
				attackKind = AttackTypes.SPEAR_PREPARE;
				movesToTrap--;
			} else {
				attackKind = AttackTypes.TRAP;
				// Random.Range with ints excludes the maximum, so 3 and 5 give 3 or 4 spear moves
				// before the next trap.
				movesToTrap = Random.Range (minimumMovesToTrap, maximumMovesToTrap);
			}
		}
	}

	void spearReturn(){
		float originalRotation = 180f;
		float correctionDirection = 0f;
		// The difference divided by its absolute value is just its sign, so the arm turns toward
		// 180 at double speed, for example from 150 it gains armAngleSpeed*2*deltaTime each frame.
		if (arm.transform.eulerAngles.z != originalRotation) {
			correctionDirection = (originalRotation - arm.transform.eulerAngles.z) / Mathf.Abs (originalRotation - arm.transform.eulerAngles.z) * (armAngleSpeed *2 * Time.deltaTime);
		}
		arm.transform.eulerAngles = new Vector3 (arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, arm.transform.eulerAngles.z + correctionDirection);

		// Snapping to 180 inside half the threshold keeps the fixed step from overshooting back
		// and forth.
		if (Mathf.Abs (originalRotation - arm.transform.eulerAngles.z) < spearAngleThreshold / 2f) {
			arm.transform.eulerAngles = new Vector3 (arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, 180);
			attackKind = AttackTypes.NO_ATTACK;
		}
	}

	void spearAttack(){
		//Lasting x time
		spearDelayCounter -= Time.deltaTime;

		//Always look at the player
		float angleOfAttack = Mathf.Atan2 (
			                      GryphonKnight.GryphonKnight.instance.transform.position.y + knightCenterOffsetY - transform.position.y,
			                      GryphonKnight.GryphonKnight.instance.transform.position.x - transform.position.x) * Mathf.Rad2Deg;

		// Atan2 gives -180 to 180 while eulerAngles.z reads 0 to 360, so a target of -30 becomes
		// 330 to compare on the same scale.
		angleOfAttack = angleOfAttack < 0 ? angleOfAttack + 360 : angleOfAttack;

		float correctionDirection = (angleOfAttack - arm.transform.eulerAngles.z) / Mathf.Abs (angleOfAttack - arm.transform.eulerAngles.z) * (armAngleSpeed * Time.deltaTime);

		// Dead zone: inside the threshold the arm holds still instead of jittering around the
		// target.
		if (Mathf.Abs (angleOfAttack - arm.transform.eulerAngles.z) < spearAngleThreshold) {
			correctionDirection = 0f;
		}

		arm.transform.eulerAngles = new Vector3 (arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, arm.transform.eulerAngles.z + correctionDirection);

		// Clamps the aim to the range minSpearAngle to maxSpearAngle.
		if(arm.transform.eulerAngles.z > maxSpearAngle){
			arm.transform.eulerAngles = new Vector3(arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, maxSpearAngle);
		}

		if (arm.transform.eulerAngles.z < minSpearAngle) {
			arm.transform.eulerAngles = new Vector3(arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, minSpearAngle);
		}

		// The counter only runs in SPEAR, so spearDelay is the aiming time after the prepare
		// animation. Clearing Prepare lets the thrust play, and its end event brings
		// allowArmReturn.
		if (spearDelayCounter <= 0) {
			arm.transform.Find ("Arm").GetComponent<Animator> ().SetBool ("Prepare", false);
			attackKind = AttackTypes.WAITING_ANIMTION;
		}
	}

	/// <summary>
	/// Runs for a single frame and hands control to the animator.
	/// </summary>
	void spearPrepare(){
		arm.transform.Find ("Arm").GetComponent<Animator> ().SetBool ("Prepare", true);
		spearDelayCounter = spearDelay;
		attackKind = AttackTypes.WAITING_ANIMTION;
		ROFCounter = ROF;
	}

	void trapAttack(){
		arm.transform.Find ("Arm").GetComponent<Animator> ().SetTrigger ("Trap");
		attackKind = AttackTypes.WAITING_ANIMTION;
		ROFCounter = ROF * 2;
	}

	/// <summary>
	/// When killed, we pose the attack arm, move the shield for it to lift from the ground and then play a mecha killing animation
	/// </summary>
	void prepareToDie(){
		// Both flags are rebuilt each frame, so the arm and shield must be in pose in the same
		// frame.
		bool xArmPosed = false;
		bool xShieldPosed = false;

		//Pose arm in the center
		float originalRotation = 180f;

		float correctionDirection = 0f;
		if (arm.transform.eulerAngles.z != 180f) {
			correctionDirection = (originalRotation - arm.transform.eulerAngles.z) / Mathf.Abs (originalRotation - arm.transform.eulerAngles.z) * (armAngleSpeed * 2 * Time.deltaTime);
		}
		arm.transform.eulerAngles = new Vector3 (arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, arm.transform.eulerAngles.z + correctionDirection);

		if (Mathf.Abs (originalRotation - arm.transform.eulerAngles.z) < spearAngleThreshold) {
			arm.transform.eulerAngles = new Vector3 (arm.transform.eulerAngles.x, arm.transform.eulerAngles.y, 180);
			xArmPosed = true;
		}

		// Waits until the shield's world height is exactly zero.
		if (shield.transform.position.y == 0f) {
			xShieldPosed = true;
		}

		if (xArmPosed && xShieldPosed) {
			OnDeathAnimation ();//For reaching destination before the animation end
		}
	}

	/// <summary>
	/// The dead checks stop late arm animation events from pulling the state out of PREPARE_TO_DIE.
	/// </summary>
	void allowArmRotation(){
		if (!dead) {
			attackKind = AttackTypes.SPEAR;
		}
	}

	void allowArmReturn(){
		if (!dead) {
			attackKind = AttackTypes.SPEAR_RETURN;
		}
	}

	void trapActive(){
		if (!dead) {
			//Show flashing button
			transform.parent.Find ("Button").GetComponent<GiantButton> ().activateButton ();

			int pattern = Random.Range (0, trapPatterns.Count);

			transform.parent.Find ("Traps/0").BroadcastMessage ("startTrap", trapPatterns [pattern].delay0, SendMessageOptions.DontRequireReceiver);
			transform.parent.Find ("Traps/1").BroadcastMessage ("startTrap", trapPatterns [pattern].delay1, SendMessageOptions.DontRequireReceiver);
			transform.parent.Find ("Traps/2").BroadcastMessage ("startTrap", trapPatterns [pattern].delay2, SendMessageOptions.DontRequireReceiver);
			transform.parent.Find ("Traps/3").BroadcastMessage ("startTrap", trapPatterns [pattern].delay3, SendMessageOptions.DontRequireReceiver);
			transform.parent.Find ("Traps/4").BroadcastMessage ("startTrap", trapPatterns [pattern].delay4, SendMessageOptions.DontRequireReceiver);
			transform.parent.Find ("Traps/5").BroadcastMessage ("startTrap", trapPatterns [pattern].delay5, SendMessageOptions.DontRequireReceiver);

			attackKind = AttackTypes.NO_ATTACK;
		}
	}

	void startFight(){
		fightStart = true;

		//Slide shield
		shield.GetComponent<GiantShield> ().startFight ();
	}

	void OnHit(){
		//Lose limbs
		int testingHP = GetComponent<Enemy.Enemy>().HP;

		// The else-if chain removes at most one piece per hit. The helmet stage uses a fixed HP
		// below 6 and also turns off every BoxCollider2D on the boss.
		if (testingHP < damageThreshold * 2 && lastThreshold > damageThreshold * 2) {
			Instantiate (loseLegFX, transform.position, transform.rotation);
			transform.Find ("Legs").GetComponent<Renderer> ().enabled = false;
			lastThreshold = testingHP;
		} else if(testingHP < damageThreshold && lastThreshold > damageThreshold){
			Instantiate (loseChestArmorFX, transform.position, transform.rotation);
			transform.Find ("ChestArmor").GetComponent<Renderer> ().enabled = false;
			lastThreshold = testingHP;
		} else if(testingHP < 6 && lastThreshold > 5){
			foreach (BoxCollider2D current in this.GetComponents<BoxCollider2D>()) {
				current.enabled = false;
			}

			Instantiate (loseHelmetFX, transform.position, transform.rotation);
			transform.Find ("Glow").GetComponent<Renderer> ().enabled = true;
			transform.Find ("Helmet").GetComponent<Renderer> ().enabled = false;
			lastThreshold = testingHP;
		}
	}

	void OnDeath(){
		dead = true;
		attackKind = AttackTypes.PREPARE_TO_DIE;
		//Lower shield
		shield.GetComponent<GiantShield> ().death ();
		MelteLor.Achievement.unlockAchievement (AchievementConstants.AC_TEMPLE_STAGE_PART_1);
		// The no-hit achievement needs IsHit still false and a difficulty above 0. IsHit is then
		// cleared for the next part.
		if (!MelteLor.GameState.GetBool ("IsHit") && MelteLor.GameState.GetInt ("CurrentDifficulty") > 0) {
			MelteLor.Achievement.unlockAchievement (AchievementConstants.AC_NO_HIT_ON_TEMPLE_STAGE_PART_1);
		}
		MelteLor.GameState.SetBool ("IsHit", false);
	}

	void OnDeathAnimation(){
		// prepareToDie can call this on several frames, so this guard makes the rest run only
		// once.
		if (attackKind == AttackTypes.DEAD) return;
		attackKind = AttackTypes.DEAD;
		//Remove glow
		transform.Find ("Glow").GetComponent<Renderer> ().enabled = false;

		fightStart = false;

		GetComponent<Animator> ().SetTrigger ("Defeat");

		foreach (Collider2D col in this.GetComponents<Collider2D>()) {
			col.enabled = false;
		}

		root.BroadcastMessage ("OnBlink", new object[]{ 0f, 0.2f, 0.4f, 0.5f });
		// Slows the whole game to 30% speed for the defeat; nothing here restores it.
		Time.timeScale = 0.3f;

		//Change Background
		root.BroadcastMessage("OnBCGiantDefeated", SendMessageOptions.DontRequireReceiver);
		root.BroadcastMessage ("startCutscene", "Giant02");
	}
}
