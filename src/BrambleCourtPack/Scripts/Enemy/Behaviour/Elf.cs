/*
 * Runs the elf rider of a boss that rides a gorilla, leaps off to shoot from the ground, and
 * climbs back on. The On* methods set animator parameters and state-machine values, while follow,
 * jump and mount move the elf using Time.deltaTime. Elf and Gorilla call into each other: the elf
 * tells the gorilla when it jumps, mounts or calls for it, and the gorilla reports tree landings,
 * ground jumps and hits. isOnGorilla gates the position syncs, and HP is re-read from the Enemy
 * component on each hit.
 */
using UnityEngine;

using MelteLor.FX;

public class Elf : MonoBehaviour {

	private class AnimationTriggers {
		public const string STAND = "Stand";
		public const string JUMP = "Jump";
		public const string MOUNT = "Mount";
		public const string ON_LAND = "OnLand";
		public const string SHOOT = "Shoot";
		public const string ON_TREE = "OnTree";
		public const string DEFEATED = "Defeated";
		public const string START = "Start";
		public const string TALKCUTSCENE = "TalkCutscene";
	}

	private enum AnimatorLayers {
		BODY,
		ARM
	}

	/// <summary>
	/// Cast to int and passed to the Moveset, so each value selects a move by its number.
	/// </summary>
	private enum Moves {
		FOLLOW=0,
		JUMP=1,
		THINK=2,
		MOUNT=3
	}

	public float timeToHitGround = 1f;
	public float timeToMount = 0.5f;
	public float jumpSpeed = 3.0f;
	public int maxDecisionWeight = 3;
	public int minDecisionWeight = 1;

	public int numShotsToCallGronko = 10;

	/// <summary>
	/// Cast to int on every state-machine call, so each value selects a parameter by its number.
	/// </summary>
	private enum StateParameters {
		SHOOT_LINK = 0,
		JUMP_LINK = 1,
		IDLE_TRIGGER = 2,
		SHOOT_TRIGGER = 3,
		GORILLA_ARRIVED = 4
	}

	public Gorilla gorilla;
	public GameObject returnPoint;
	public GameObject projectile;
	public GameObject smokeFX;
	public GameObject smokeFXPivot;

	public GameObject bossGUI;

	private Animator animator;
	private MelteLor.StateMachine stateMachine;
	private MelteLor.Moveset moveset;
	private SpriteRenderer spriteRenderer;

	private const float Z_OFFSET = 0.5f;

	/// <summary>
	/// Rest local position of the bow pivot, captured in Start and restored before each ground
	/// shot, because an upward shot moves the pivot to zero.
	/// </summary>
	private Vector3 armPivotPositionBuffer;

	private bool isOnGorilla;
	private bool isShooting;
	private float horizontalJumpSpeed;
	private float jumpAcceleration;
	private float deltaTimeToHitGrount;
	private float deltaTimeToMount;
	private float startingZPosition;

	private int hitsTakenOnGround;
	private int lastShootDirection;
	/// <summary>
	/// Cycles -1, 0, +1, 0 across ground shots: a nonzero value is the x scale for a level shot,
	/// and 0 marks a shot with the pivot turned 90 degrees.
	/// </summary>
	private int shootDirection = -1;

	private Transform armPivot;
	private Transform saddle;
	private Transform projectileExit;

	public int weaponAwardedIndex = 1;

	private GameObject root;

	private int HP;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		stateMachine = GetComponent<MelteLor.StateMachine>();
		moveset = GetComponent<MelteLor.Moveset>();

		armPivot = transform.Find("ArmPivot/Arm/BowPivot");
		projectileExit = armPivot.transform.Find("ProjectileExitPoint");
		armPivotPositionBuffer = armPivot.localPosition;

		saddle = gorilla.transform.Find("Saddle");
		root = GameObject.Find("Root");

		startingZPosition = transform.position.z;

		// HP mirrors the Enemy component and is refreshed only here and in OnHit, so later checks
		// see the value from the last hit.
		HP = GetComponent<Enemy.Enemy>().HP;
		bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy.Enemy>().HP);
		// The boss GUI is shown only in the FinalStage level, while the HP update above is sent in
		// every level.
		if (Application.loadedLevelName == "FinalStage") {
			bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void startFight() {
		// This flag is read again in lose(), where it decides whether the collection entry is
		// added.
		MelteLor.GameState.SetBool("fightingWithCrossbuster", true);
		stateMachine.setTrigger((int)StateParameters.GORILLA_ARRIVED);
		animator.SetTrigger(AnimationTriggers.START);
		transform.position = returnPoint.transform.position;
	}

	public void OnHit() {
		HP = GetComponent<Enemy.Enemy>().HP;
		bossGUI.SendMessage("BCBossHPUpdate", HP);
		// Counts hits since the last leap off the gorilla. With the default of 10, the 11th hit
		// calls the gorilla back unless HP has reached 0. OnJumping resets the count.
		hitsTakenOnGround++;
		if (HP > 0 && hitsTakenOnGround > numShotsToCallGronko) {
			gorilla.elfCalls();
		}
	}

	public void OnTalking() {

	}

	public void OnThinking() {
		isShooting = false;
		// Random.Range with ints excludes the maximum, so the defaults 1 and 3 add 1 or 2 to
		// SHOOT_LINK.
		int weight = Random.Range(minDecisionWeight, maxDecisionWeight);
		stateMachine.addInteger((int)StateParameters.SHOOT_LINK, weight);
	}

	public void OnFollowing() {
		moveset.clearMoveset();
		moveset.activateMove((int)Moves.FOLLOW);
		gorilla.elfStay();
	}

	public void OnJumping() {
		// Moves to the same offset depth that follow and mount use before the elf leaves the
		// saddle.
		transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition - Z_OFFSET);
		isOnGorilla = false;
		gorilla.elfJumps();
		stateMachine.setInteger((int)StateParameters.JUMP_LINK, 0);
		stateMachine.setInteger((int)StateParameters.SHOOT_LINK, 0);
		animator.SetTrigger(AnimationTriggers.JUMP);
		animator.SetBool(AnimationTriggers.ON_TREE, false);
		// A new ground stint opens with a level shot at x scale -1. lastShootDirection is also
		// reset, so the upward shot after it flips the next level shot to +1.
		shootDirection = -1;
		lastShootDirection = shootDirection;
		hitsTakenOnGround = 0;
	}

	public void OnWhirlAnimation() {
		moveset.clearMoveset();
		// The collider is turned back on only while HP is above 0, so a defeated elf can't be hit
		// again.
		if (HP > 0) {
			GetComponent<Collider2D>().enabled = true;
		}
		transform.position = saddle.position;
		deltaTimeToHitGrount = timeToHitGround;
		moveset.activateMove((int)Moves.JUMP);
		// Solves a launch that lands on returnPoint after timeToHitGround seconds, with constant x
		// speed and a from dy = v0*T + a*T*T/2. With T 1, jumpSpeed 3 and dy -2, a = ((-2/1) -
		// 3)/1*2 = -10, and 3 - 5 gives -2.
		Vector2 distance = returnPoint.transform.position - transform.position;
		horizontalJumpSpeed = distance.x / timeToHitGround;
		jumpAcceleration = ((distance.y / timeToHitGround) - jumpSpeed) / timeToHitGround * 2;
		GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, jumpSpeed);
	}

	public void OnShooting() {
		gorilla.lookToKnight();
		// Resets the SHOOT_LINK value that OnThinking adds to.
		stateMachine.setInteger((int)StateParameters.SHOOT_LINK, 0);
		animator.SetInteger(AnimationTriggers.SHOOT, 1);
	}

	public void OnStanding() {
		animator.SetBool(AnimationTriggers.ON_TREE, false);
		// There are three cases. A landing with no shot running plays the landing smoke. Mid-shot
		// with the gorilla away, the next shot is queued. With the gorilla waiting, shooting
		// stops, the collider turns off and GORILLA_ARRIVED fires.
		if (!isShooting && !gorilla.isWaiting) {
			moveset.clearMoveset();
			animator.SetBool(AnimationTriggers.ON_LAND, true);
			Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
		}
		else if (isShooting && !gorilla.isWaiting && HP > 0) {
			stateMachine.setTrigger((int)StateParameters.SHOOT_TRIGGER);
		}
		else if (gorilla.isWaiting && HP > 0) {
			isShooting = false;
			GetComponent<Collider2D>().enabled = false;
			stateMachine.setTrigger((int)StateParameters.GORILLA_ARRIVED);
		}
		// Runs after whichever branch applied, including the landing one.
		if (HP <= 0) {
			lose();
		}
	}

	public void OnShootStanding() {
		if (HP <= 0) {
			lose();
			return;
		}
		isShooting = true;
		// Resets the pivot first, so the 90 degree turn below starts from the rest pose instead of
		// stacking on the last shot.
		armPivot.rotation = transform.rotation;
		armPivot.localPosition = armPivotPositionBuffer;
		// A value of 0 keeps scale +1 and sets Shoot to -1. Any other value becomes the x scale,
		// with Shoot set to 1.
		transform.localScale = new Vector3(shootDirection != 0 ? shootDirection : 1, 1, 1);
		animator.SetInteger(AnimationTriggers.SHOOT, shootDirection == 0 ? -1 : 1);
		// After an upward shot, the next level shot faces opposite the last one. After a level
		// shot, its side is stored and the next shot is upward.
		if (shootDirection == 0) {
			armPivot.localPosition = Vector3.zero;
			armPivot.Rotate(0, 0, 90);
			shootDirection = -lastShootDirection;
		}
		else {
			lastShootDirection = shootDirection;
			shootDirection = 0;
		}
	}

	public void OnMounting() {
		// The collider stays off while the elf climbs back on.
		GetComponent<Collider2D>().enabled = false;
		armPivot.rotation = transform.rotation;
		animator.SetTrigger(AnimationTriggers.MOUNT);
		animator.SetBool(AnimationTriggers.ON_LAND, false);
	}

	public void OnMountAnimation() {
		Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
		deltaTimeToMount = timeToMount;
		// Same launch solve as OnWhirlAnimation, aimed at the saddle over timeToMount seconds.
		Vector2 distance = saddle.transform.position - transform.position;
		horizontalJumpSpeed = distance.x / timeToMount;
		jumpAcceleration = ((distance.y / timeToMount) - jumpSpeed) / timeToMount * 2;
		GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, jumpSpeed);
		moveset.activateMove((int)Moves.MOUNT);
	}

	public void OnDefeatedAnimation() {
		transform.localScale = new Vector3(-1, 1, 1);
		gorilla.elfCalls();
		// The cutscene name depends on whether the knight already owns the weapon at
		// weaponAwardedIndex.
		if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(weaponAwardedIndex)) {
			root.BroadcastMessage("startCutscene", "Elf02WeaponPrize");
		}
		else {
			root.BroadcastMessage("startCutscene", "Elf02WeaponOwned");
		}
	}

	public void follow() {
		if (!isOnGorilla) {
			return;
		}
		// Copies the gorilla's xy, rotation and scale so the rider turns with it, with z kept
		// Z_OFFSET below the starting depth.
		transform.position = new Vector3(gorilla.transform.position.x, gorilla.transform.position.y, startingZPosition - Z_OFFSET);
		transform.rotation = gorilla.transform.rotation;
		transform.localScale = gorilla.transform.localScale;
	}

	public void mount() {
		// Counts down by Time.deltaTime, so it expects one call per frame. While time remains,
		// vertical speed grows by jumpAcceleration times the frame time.
		deltaTimeToMount -= Time.deltaTime;
		if (deltaTimeToMount > 0) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, GetComponent<Rigidbody2D>().velocity.y + jumpAcceleration * Time.deltaTime);
		}
		else if (!isOnGorilla) {
			transform.localScale = new Vector3(0, 0, 0);
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
			gorilla.elfMount();
			transform.position = new Vector3(gorilla.transform.position.x, gorilla.transform.position.y, startingZPosition - Z_OFFSET);
			isOnGorilla = true;
		}
	}

	public void jump() {
		deltaTimeToHitGrount -= Time.deltaTime;
		if (deltaTimeToHitGrount > 0) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, GetComponent<Rigidbody2D>().velocity.y + jumpAcceleration * Time.deltaTime);
		}
		else {
			// Snaps to returnPoint to absorb the stepping error of the integrated arc, then
			// signals idle. This repeats on every call after time is up.
			transform.position = new Vector3(returnPoint.transform.position.x, returnPoint.transform.position.y, startingZPosition - Z_OFFSET);
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
			stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
		}
	}

	public void hit() {
		// The gorilla calls this for each hit it takes while not charging, and each call adds 1 to
		// JUMP_LINK.
		stateMachine.addInteger((int)StateParameters.JUMP_LINK, 1);
	}

	public void leaveTree() {
		animator.SetBool(AnimationTriggers.ON_TREE, false);
	}

	public void reachTree() {
		// A tree landing moves the elf only while it rides, returning z to the starting depth and
		// setting ON_TREE.
		if (isOnGorilla) {
			transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition);
			stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
			animator.SetBool(AnimationTriggers.ON_TREE, true);
		}
	}

	public void jumpFromGround() {
		// Runs when the gorilla's ground jump animation ends; the riding elf copies its facing and
		// plays the mount animation.
		if (isOnGorilla) {
			transform.localScale = gorilla.transform.localScale;
			animator.SetTrigger(AnimationTriggers.MOUNT);
			stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
		}
	}

	public void OnShootProjectileSpawn() {
		// Shoot is reset to 0 at the spawn frame. The bullet copies the elf's x scale, sits under
		// Root and is destroyed after 3 seconds.
		animator.SetInteger(AnimationTriggers.SHOOT, 0);
		GameObject bullet = Instantiate(projectile, projectileExit.position, projectileExit.rotation);
		bullet.transform.localScale = transform.localScale;
		bullet.transform.parent = root.transform;
		Destroy(bullet, 3.0f);
	}

	public void OnShootAnimationEnd() {
		stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
	}

	public void OnShootStandingAnimationEnd() {
		stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
	}

	public void OnShootUpAnimationEnd() {
		stateMachine.setTrigger((int)StateParameters.IDLE_TRIGGER);
	}

	public void OnLandAnimationEnd() {
		stateMachine.setTrigger((int)StateParameters.SHOOT_TRIGGER);
	}

	void lose() {
		GetComponent<Collider2D>().enabled = false;
		animator.SetBool(AnimationTriggers.DEFEATED, true);
		animator.SetInteger(AnimationTriggers.SHOOT, 0);
		stateMachine.setInteger((int)StateParameters.JUMP_LINK, 1000);
		stateMachine.setInteger((int)StateParameters.SHOOT_LINK, 0);

		// Slows the game to 0.3 speed and broadcasts OnBlink through Root with four timing values.
		Time.timeScale = 0.3f;
		root.BroadcastMessage("OnBlink", new object[] { 0.0f, 0.2f, 0.4f, 0.5f });

		// Achievements are given only outside FinalStage, and the no-hit one also needs IsHit
		// false and CurrentDifficulty above 0. IsHit is cleared afterward in every level.
		if (Application.loadedLevelName != "FinalStage") {
			MelteLor.Achievement.unlockAchievement( AchievementConstants.AC_FOREST_STAGE_PART_2 );
			if (!(MelteLor.GameState.GetBool("IsHit")) && MelteLor.GameState.GetInt("CurrentDifficulty") > 0) {
				MelteLor.Achievement.unlockAchievement( AchievementConstants.AC_NO_HIT_ON_FOREST_STAGE_PART_2 );
			}
		}
		MelteLor.GameState.SetBool("IsHit", false);

		if (MelteLor.GameState.GetBool("fightingWithCrossbuster")) {
			MelteLor.Achievement.addToCollection( AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER, "Simiel" );
		}
	}

	void destroyedByBossManager() {
		// Destroys the linked gorilla's whole GameObject.
		Destroy(gorilla.gameObject);
	}

	/// <summary>
	/// These two toggle the TalkCutscene animator bool.
	/// </summary>
	void stopTalking() {
		animator.SetBool(AnimationTriggers.TALKCUTSCENE, false);
	}
	void startTalking() {
		animator.SetBool(AnimationTriggers.TALKCUTSCENE, true);
	}
}
