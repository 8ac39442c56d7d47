/*
 * Runs a flying boss that chases, shoots at, flees from and dodges the player's gryphon knight. A
 * MelteLor StateMachine switches between the States names, and each On-state method sets things up
 * by clearing the Moveset and activating named moves. Per-frame public methods such as search,
 * flee, attack and move steer currentSpeed and ask for state switches; all of them return early
 * until startFight sets started. Callbacks called by name (OnProjectileSpawn, OnReturnToIdle,
 * OnRayFiring) finish shots, turns and the energy ray. With lastStage set, a countdown sends the
 * boss to a random ray point to fire an energy ray; without it, Update ends the fight once the
 * player's HP falls to damageRatio.
 */
using UnityEngine;
using System.Collections.Generic;
using Enemy;

public class KnightShadow : MonoBehaviour {

	public bool lastStage = false;
	public float moveSpeed;
	public float curveAccel;
	public float fleeAccel;
	public float followOffset;
	public float aimOffset;
	public float minimumDistance;
	public float maximumDistance;
	public float minimumXDistance;
	/// <summary>
	/// x is the horizontal reach and y the half-height of the box trackProjectile checks around the
	/// boss.
	/// </summary>
	public Vector2 dangerDistance;
	public float dodgeDuration;
	public float dodgeSpeed;
	/// <summary>
	/// Held as a float and copied into shotsToFire, which attack counts down by one per shot.
	/// </summary>
	public float numberOfShots;
	public float delayBetweenShots;
	public float chargingTime;
	public float timeToFireEnergy;
	public GameObject shot;
	public GameObject chargedShot;
	public GameObject chargeFX;
	public GameObject energyShot;
	public Color chargedBlinkColor;
	public float chargeBlinkInterval;
	public float chargeBlinkDuration;
	public MainCameraBahavior mainCamera;
	public GameObject bossGUI;
	
	/// <summary>
	/// Set by startFight and cleared by OnDeath; every per-frame method checks it before doing
	/// anything.
	/// </summary>
	private bool started = false;
	private GameObject root;
	private GameObject gryphonKnight;
	private Transform leftBound;
	private Transform rightBound;
	private Transform topBound;
	private Transform bottomBound;
	private MelteLor.Moveset moveset;
	private MelteLor.StateMachine stateMachine;
	private Animator anim;
	private Vector2 currentSpeed;
	private Vector2 currentAccel;
	/// <summary>
	/// Keeps move from firing the Turn trigger again each frame until OnReturnToIdle clears it.
	/// </summary>
	private bool turning;
	private Transform incomingProjectile;
	private float dodgeCounter;
	private float chargingCounter;
	private float shotDelayCounter;
	private float shotsToFire;
	private bool shooting;
	private GameObject currentChargeFX;
	private bool charged;
	private float timeToReachDestination;
	/// <summary>
	/// In the last stage this counts down in Update; at zero the boss repositions for the energy
	/// ray, and fire refills it.
	/// </summary>
	private float timeToFireEnergyCounter;
	private Transform rayPoint;
	private GameObject ray;

	void Start () {
        root = GameObject.Find("Root");
		// Sends the starting HP to the boss GUI so the bar is filled before the first hit.
		bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy.Enemy>().HP, SendMessageOptions.DontRequireReceiver);
		leftBound = mainCamera.transform.Find("CameraBoundsLeft");
		rightBound = mainCamera.transform.Find("CameraBoundsRight");
		topBound = mainCamera.transform.Find("CameraBoundsTop");
		bottomBound = mainCamera.transform.Find("CameraBoundsBottom");
		// Relies on the GryphonKnight singleton already existing by the time Start runs.
		gryphonKnight = GryphonKnight.GryphonKnight.instance.gameObject;
		moveset = GetComponent<MelteLor.Moveset>();
		stateMachine = GetComponent<MelteLor.StateMachine>();
		anim = GetComponent<Animator>();
		timeToFireEnergyCounter = timeToFireEnergy;
	}

	void Update () {
		if (!lastStage) {
			// The player's HP is compared with damageRatio, so the stage ends while the player
			// still has that much HP left; this check does nothing before the fight starts.
			if (gryphonKnight.GetComponent<GryphonKnight.GryphonKnight>().HP <= gryphonKnight.GetComponent<GryphonKnight.GryphonKnight>().damageRatio && started) {
				OnDeath();
			}
		}
		else {
			// The countdown pauses while Dodging, so a dodge always finishes first. When it
			// reaches zero, Positioning begins, and trackProjectile stops starting new dodges.
			if (started && timeToFireEnergyCounter > 0f && stateMachine.getCurrentState().name != KnightShadow.States.DODGING) {
				timeToFireEnergyCounter -= Time.deltaTime;
				
				if (started && timeToFireEnergyCounter <= 0f) {
					stateMachine.switchState(KnightShadow.States.POSITIONING);
				}
			}
		}
	}

	void OnTalking() {
	}

	void OnAttacking() {
		// Starts the vertical speed at +moveSpeed; search then steers it with curveAccel.
		currentSpeed.y = moveSpeed;
		moveset.clearMoveset();
		moveset.activateMove(KnightShadow.Moves.SEARCH);
		moveset.activateMove(KnightShadow.Moves.ATTACK);
		anim.SetBool(KnightShadow.AnimationParameters.ENERGY_SHOT, false);
		anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, false);

		// Refills a full burst and the delay before its first shot.
		shotsToFire = numberOfShots;
		shotDelayCounter = delayBetweenShots;

		// A charge that was started but not finished is cancelled: the repeating glow on each
		// child renderer, except objects named Aura, is stopped and the charge FX is destroyed.
		if (!charged && currentChargeFX != null) {
			List<Renderer> rend = new List<Renderer>(GetComponentsInChildren<Renderer>());

			rend.RemoveAll(delegate(Renderer x) { 
				return x.gameObject.name == "Aura"; 
			});

			MelteLor.FX.TimedGlow.instance.killRepeatGlow(rend);
			Destroy(currentChargeFX);
		}
	}

	void OnFleeing() {
		moveset.clearMoveset();
		moveset.activateMove(KnightShadow.Moves.FLEE);
		
		// The boss heads away from the nearer side bound. For example, if it is 2 units from the
		// left bound and 8 from the right, it moves right at +moveSpeed.
		if (Mathf.Abs(leftBound.position.x - transform.position.x) < Mathf.Abs(rightBound.position.x - transform.position.x)) {
			currentSpeed.x = moveSpeed;
		}
		else {
			currentSpeed.x = -moveSpeed;
		}

		// Only the sign matters here. The ±0.01 seed tells flee which way to accelerate: downward
		// when the top bound is nearer, upward otherwise.
		if (Mathf.Abs(topBound.position.y - transform.position.y) < Mathf.Abs(bottomBound.position.y - transform.position.y)) {
			currentSpeed.y = -0.01f;
		}
		else {
			currentSpeed.y = 0.01f;
		}

		anim.SetBool(KnightShadow.AnimationParameters.GO_UP, false);
		anim.SetBool(KnightShadow.AnimationParameters.GO_DOWN, false);

		// Resets the charge timer so any charge starts fresh after fleeing.
		chargingCounter = chargingTime;
	}

	void OnDodging() {
		moveset.clearMoveset();
		moveset.activateMove(KnightShadow.Moves.DODGE);
		dodgeCounter = dodgeDuration;
		anim.SetTrigger(KnightShadow.AnimationParameters.DASHING);
		currentSpeed = Vector2.zero;
		// Dashes away from the nearer vertical bound: down with Dash 2 when the top is nearer, up
		// with Dash 4 otherwise.
		if (Mathf.Abs(topBound.position.y - transform.position.y) < Mathf.Abs(bottomBound.position.y - transform.position.y)) {
			anim.SetInteger(KnightShadow.AnimationParameters.DASH, 2);
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Rune_Dash", gameObject);
			currentSpeed.y = -dodgeSpeed;
		}
		else {
			anim.SetInteger(KnightShadow.AnimationParameters.DASH, 4);
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Rune_Dash", gameObject);
			currentSpeed.y = dodgeSpeed;
		}
	}

	void OnDying() {
		moveset.clearMoveset();
	}

	void OnPositioning() {
		moveset.clearMoveset();
		moveset.activateMove(KnightShadow.Moves.ATTACK);

		anim.SetBool(KnightShadow.AnimationParameters.GO_UP, false);
		anim.SetBool(KnightShadow.AnimationParameters.GO_DOWN, false);

		if (currentChargeFX) {
			Destroy(currentChargeFX);
		}

		// Random.Range with ints excludes its upper bound, so any child of DeathRayPoints can be
		// picked, but none past the end.
		rayPoint = transform.parent.Find("DeathRayPoints").GetChild(Random.Range(0, transform.parent.Find("DeathRayPoints").childCount));

		// Aims a moveSpeed-long velocity at the ray point and times the trip from the x axis. For
		// example, an offset of (3, 4) at moveSpeed 5 gives a speed of (3, 4) and a time of 1
		// second.
		float angle = Mathf.Atan2(rayPoint.position.y - transform.position.y, rayPoint.position.x - transform.position.x);
		Vector2 dist = rayPoint.position - transform.position;
		currentSpeed = new Vector2(Mathf.Cos(angle) * moveSpeed, Mathf.Sin(angle) * moveSpeed);
		timeToReachDestination = Mathf.Abs(dist.x / currentSpeed.x);

		moveset.activateMove(KnightShadow.Moves.REPOSITION);
		// A positive x scale means the sprite faces left (see OnReturnToIdle), so moving in the
		// sign of the scale is moving backwards, and GoBack plays.
		if ((currentSpeed.x > 0 && transform.localScale.x > 0) || (currentSpeed.x < 0 && transform.localScale.x < 0)) {
			anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, true);
		}
		else {
			anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, false);
		}
	}

	void OnFiring() {
		moveset.clearMoveset();
		// Snaps exactly onto the ray point, since the timed travel in reposition can stop a frame
		// short or past it.
		transform.position = rayPoint.position;
		anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, false);
		anim.SetBool(KnightShadow.AnimationParameters.ENERGY_SHOT, true);
	}

	public void reposition() {
		if (!started) {
			return;
		}

		// Counts down the travel time set in OnPositioning, then hands over to Firing.
		timeToReachDestination -= Time.deltaTime;
		transform.Translate((Vector3)currentSpeed * Time.deltaTime);

		if (timeToReachDestination <= 0) {
			stateMachine.switchState(KnightShadow.States.FIRING);
		}
	}

	public void fire() {
		if (!started) {
			return;
		}
		
		// Waits while the ray object exists. Once ray is null, it ends the ray animation, refills
		// the energy countdown and goes back to Attacking.
		if (ray == null) {
			gameObject.SendMessage("endEnergyRay");
			
			timeToFireEnergyCounter = timeToFireEnergy;
			stateMachine.switchState(KnightShadow.States.ATTACKING);
		}
	}

	public void search() {
		if (!started) {
			return;
		}

		anim.SetBool(KnightShadow.AnimationParameters.GO_UP, false);
		anim.SetBool(KnightShadow.AnimationParameters.GO_DOWN, false);
		// The boss accelerates up when the player is more than followOffset above it or it sits on
		// the bottom bound, and down in the mirrored case. Inside that band, currentAccel keeps
		// its last value.
		if (gryphonKnight.transform.position.y - followOffset >= transform.position.y || transform.position.y <= bottomBound.position.y) {
			anim.SetBool(KnightShadow.AnimationParameters.GO_UP, true);
			currentAccel.y = curveAccel;
		}
		else if (gryphonKnight.transform.position.y + followOffset <= transform.position.y || transform.position.y >= topBound.position.y){
			anim.SetBool(KnightShadow.AnimationParameters.GO_DOWN, true);
			currentAccel.y = -curveAccel;
		}

		// The boss always moves horizontally toward the player at full moveSpeed while searching.
		if (gryphonKnight.transform.position.x <= transform.position.x) {
			currentSpeed.x = -moveSpeed;
		}
		else if (gryphonKnight.transform.position.x >= transform.position.x) {
			currentSpeed.x = moveSpeed;
		}

		// If the boss gets too close, by full distance or by x gap alone, it switches to Fleeing.
		if ((gryphonKnight.transform.position - transform.position).magnitude <= minimumDistance || Mathf.Abs(gryphonKnight.transform.position.x - transform.position.x) <= minimumXDistance) {
			stateMachine.switchState(KnightShadow.States.FLEEING);
		}

		// Vertical speed adds accel × deltaTime and is capped at ±moveSpeed. The cap is checked
		// before adding, so it can overshoot by one step. For example, with moveSpeed 4, speed
		// 3.9, accel 10 and dt 0.02, the speed reaches 4.1, then is set back to 4 on the next
		// frame.
		if (currentAccel.y > 0) {
			currentSpeed.y = currentSpeed.y >= moveSpeed ? moveSpeed : currentSpeed.y + (currentAccel.y * Time.deltaTime);
		}
		else {
			currentSpeed.y = currentSpeed.y <= -moveSpeed ? -moveSpeed : currentSpeed.y + (currentAccel.y * Time.deltaTime);
		}
	}

	public void flee() {
		if (!started) {
			return;
		}

		// GoBack shows while the boss moves away from the way it faces, using the same scale rule
		// as OnPositioning.
		if ((currentSpeed.x > 0 && transform.localScale.x > 0) || (currentSpeed.x < 0 && transform.localScale.x < 0)) {
			anim.SetBool(KnightShadow.AnimationParameters.GO_UP, false);
			anim.SetBool(KnightShadow.AnimationParameters.GO_DOWN, false);
			anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, true);
		}
		else {
			anim.SetBool(KnightShadow.AnimationParameters.GO_BACK, false);
		}

		// Keeps accelerating vertically in the direction OnFleeing seeded, capped at ±moveSpeed.
		if (currentSpeed.y > 0) {
			currentSpeed.y = currentSpeed.y >= moveSpeed ? moveSpeed : currentSpeed.y + (fleeAccel * Time.deltaTime);
		}
		else {
			currentSpeed.y = currentSpeed.y <= -moveSpeed ? -moveSpeed : currentSpeed.y - (fleeAccel * Time.deltaTime);
		}

		bool isRight = transform.position.x > gryphonKnight.transform.position.x;

		// The flee ends, back in Attacking, once the boss is maximumDistance away or has hit a
		// side bound.
		if ((gryphonKnight.transform.position - transform.position).magnitude >= maximumDistance || transform.position.x <= leftBound.position.x || transform.position.x >= rightBound.position.x) {
			stateMachine.switchState(KnightShadow.States.ATTACKING);
		}
		else {
			// If the boss is still too close and its x speed points toward the player's side,
			// OnFleeing is rerun directly to pick a new direction, without a state switch.
			if ((gryphonKnight.transform.position - transform.position).magnitude <= minimumDistance || Mathf.Abs(gryphonKnight.transform.position.x - transform.position.x) <= minimumXDistance) {
				if ((currentSpeed.x < 0 && isRight) || (currentSpeed.x > 0 && !isRight)) {
					OnFleeing();
				}
			}
		}
	}

	public void move () {
		if (!started) {
			return;
		}

		// Applies currentSpeed, then clamps the position inside the four camera bounds.
		transform.Translate((Vector3)currentSpeed * Time.deltaTime);

		if (transform.position.x >= rightBound.position.x) {
			transform.position = new Vector3(rightBound.position.x, transform.position.y, transform.position.z);
		}

		if (transform.position.x <= leftBound.position.x) {
			transform.position = new Vector3(leftBound.position.x, transform.position.y, transform.position.z);
		}

		if (transform.position.y >= topBound.position.y) {
			transform.position = new Vector3(transform.position.x, topBound.position.y, transform.position.z);
		}

		if (transform.position.y <= bottomBound.position.y) {
			transform.position = new Vector3(transform.position.x, bottomBound.position.y, transform.position.z);
		}

		// && binds tighter than ||, so this means: facing right (scale -1) with the player on the
		// left, or facing left (scale 1) with the player on the right. Either case triggers a
		// turn.
		if (transform.localScale.x == -1f && gryphonKnight.transform.position.x < transform.position.x|| transform.localScale.x == 1f && gryphonKnight.transform.position.x > transform.position.x) {
			if (!turning) {
				turning = true;
				anim.SetTrigger(KnightShadow.AnimationParameters.TURN);
			}
		}
	}

	public void attack() {
		if (!started) {
			return;
		}

		// The delay is not reset between shots in a burst, so after the first shot the rest fire
		// as soon as OnProjectileSpawn clears shooting. Once the burst is empty, the delay and
		// shot count are refilled together.
		shotDelayCounter -= Time.deltaTime;

		if (shotDelayCounter <= 0 && shotsToFire > 0 && !shooting) {
			shotsToFire--;
			anim.SetBool(KnightShadow.AnimationParameters.SHOOT, true);
			shooting = true;
		}
		else if (shotsToFire <= 0) {
			shotDelayCounter = delayBetweenShots;
			shotsToFire = numberOfShots;
		}
	}

	public void trackProjectile() {
		// No new dodges start once the energy countdown has run out.
		if (!started || timeToFireEnergyCounter <= 0) {
			return;
		}

		// A projectile is a danger when it is within dangerDistance.x horizontally and strictly
		// within ±dangerDistance.y of the boss vertically.
		if (incomingProjectile != null && Mathf.Abs(incomingProjectile.position.x - transform.position.x) <= dangerDistance.x && incomingProjectile.position.y < transform.position.y + dangerDistance.y && incomingProjectile.position.y > transform.position.y - dangerDistance.y) {
			stateMachine.switchState(KnightShadow.States.DODGING);
		}
	}

	public void dodge() {
		if (!started) {
			return;
		}

		dodgeCounter -= Time.deltaTime;

		// After dodgeDuration, the Dash value is reset. The boss returns to Attacking only while
		// energy time remains; otherwise it stays in Dodging.
		if (dodgeCounter <= 0) {
			anim.SetInteger(KnightShadow.AnimationParameters.DASH, 0);

			if (timeToFireEnergyCounter > 0) {
				stateMachine.switchState(KnightShadow.States.ATTACKING);
			}
		}
	}

	public void charge() {
		if (!started) {
			return;
		}

		// Charging has three steps: first spawn the FX as a child, slightly in front on z, and
		// start the timer; when the timer runs out, mark the shot charged and set the FX's Charged
		// flag; in between, count the timer down only while not shooting.
		if (currentChargeFX == null && !shooting) {
			currentChargeFX = (GameObject)Instantiate(chargeFX, transform.position - new Vector3(0, 0, 0.5f), transform.rotation);
			currentChargeFX.transform.parent = transform;
			chargingCounter = chargingTime;
		}
		else if (chargingCounter <= 0 && currentChargeFX != null) {
			charged = true;

			List<Renderer> rend = new List<Renderer>(GetComponentsInChildren<Renderer>());
			
			rend.RemoveAll(delegate(Renderer x) { 
				return x.gameObject.name == "Aura"; 
			});

			currentChargeFX.GetComponent<Animator>().SetBool("Charged", true);
		}
		else if (!shooting) {
			chargingCounter -= Time.deltaTime;
		}

		// Shoots once the player is within ±aimOffset of the boss vertically.
		if (gryphonKnight.transform.position.y <= transform.position.y + aimOffset && gryphonKnight.transform.position.y >= transform.position.y - aimOffset && !shooting) {
			shooting = true;
			anim.SetBool(KnightShadow.AnimationParameters.SHOOT, true);
		}
	}

	void OnReturnToIdle() {
		if (!started) {
			return;
		}

		// Faces the player: scale -1 when the player is to the right, 1 otherwise. It also clears
		// turning so move can trigger the next turn.
		if (gryphonKnight.transform.position.x > transform.position.x) {
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else {
			transform.localScale = new Vector3(1, 1, 1);
		}

		turning = false;
	}

	void OnProjectileSpawn() {
		GameObject shotInst;
		if (charged) {
			shotInst = (GameObject)Instantiate (chargedShot, transform.Find("WeaponPivot").position, transform.rotation);
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Crossbuster_ChargedShot", gameObject);
		}
		else {
			shotInst = (GameObject)Instantiate (shot, transform.Find("WeaponPivot").position, transform.rotation);
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Crossbuster_Shot", gameObject);
		}
        // The shot is mirrored against the boss's scale, and its StraightShot speed is multiplied
        // by -scale.x, so a boss with scale 1 (facing left) fires at negative speed. Parenting the
        // shot to Root keeps it from moving with the boss.
        shotInst.transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        shotInst.GetComponent<StraightShot>().speed *= -transform.localScale.x;
        shotInst.transform.parent = root.transform;
		
		// Clearing shooting lets attack or charge start the next shot.
		shooting = false;
		anim.SetBool(KnightShadow.AnimationParameters.SHOOT, false);

		if (currentChargeFX != null) {
			List<Renderer> rend = new List<Renderer>(GetComponentsInChildren<Renderer>());
			
			rend.RemoveAll(delegate(Renderer x) { 
				return x.gameObject.name == "Aura"; 
			});
			
			MelteLor.FX.TimedGlow.instance.killRepeatGlow(rend);
			Destroy(currentChargeFX);
		}

		charged = false;
	}

	void OnRayFiring() {
		// Spawns the ray only once and only in the last stage. The "Fire" move is activated so
		// fire() can poll for the ray to be gone.
		if (ray == null && lastStage) {			
			moveset.activateMove("Fire");
			ray = (GameObject)Instantiate(energyShot, rayPoint.position, rayPoint.rotation);
			ray.transform.parent = rayPoint.parent;
		}
	}

	void startFight() {
		started = true;
		stateMachine.switchState(KnightShadow.States.ATTACKING);
	}

	/// <summary>
	/// Records the charged projectile and turns on the Track move so trackProjectile can watch it.
	/// </summary>
	void BCChargedShot(GameObject projectile) {
		if (started) {
			moveset.activateMove(KnightShadow.Moves.TRACK);
			incomingProjectile = projectile.transform;
		}
	}
	
	void OnHit() {
		bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy.Enemy>().HP);
	}

	void OnDeath() {
		moveset.clearMoveset();
		// Ends the ray animation and kills any live ray before the cutscene starts.
		gameObject.SendMessage("endEnergyRay");
		if (ray != null) {
			ray.GetComponent<ShadowRay>().die();
		} 
		anim.SetBool(KnightShadow.AnimationParameters.SHOOT, false);
		GetComponent<Collider2D>().enabled = false;
		started = false;
		root.BroadcastMessage("OnBlink", new object[] {0f, 0.2f, 0.4f, 0.5f});
		// Slows the whole game to 30% speed.
		Time.timeScale = 0.3f;
		if (lastStage) {
			root.BroadcastMessage("startCutscene", "ShadowToDragon");
		}
		else {
			// The tutorial cutscene depends on NotFirstTimeTutorial, read with false as its
			// default.
			if (MelteLor.GameState.GetBool("NotFirstTimeTutorial", false)) {
				root.BroadcastMessage("startCutscene", "Tutorial02ToMap");
			}
			else {
				root.BroadcastMessage("startCutscene", "Tutorial02ToShop");
			}
		}

		if (currentChargeFX != null) {
			List<Renderer> rend = new List<Renderer>(GetComponentsInChildren<Renderer>());
			
			rend.RemoveAll(delegate(Renderer x) { 
				return x.gameObject.name == "Aura"; 
			});
			
			MelteLor.FX.TimedGlow.instance.killRepeatGlow(rend);
			Destroy(currentChargeFX);
		}

		// Switches to Dying, then disables this component so Update stops running.
		stateMachine.switchState(KnightShadow.States.DYING);
		GetComponent<KnightShadow>().enabled = false;

		// The achievement unlocks only in a Tutorial scene and only if the boss's own HP reached
		// 0, not when the stage ended through the player's HP check.
		if (Application.loadedLevelName.Contains("Tutorial")
			&& GetComponent<Enemy.Enemy>().HP <= 0) {
			MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_DEFEAT_SHADOW);
		}
	}

	void OnReviveAnimationEnd() {
	}

	/// <summary>
	/// String keys passed to Moveset.activateMove, Animator parameters and
	/// StateMachine.switchState.
	/// </summary>
	public class Moves {
		public const string SEARCH = "Search";
		public const string FLEE = "Flee";
		public const string TRACK = "Track";
		public const string DODGE = "Dodge";
		public const string ATTACK = "Attack";
		public const string REPOSITION = "Reposition";
		public const string FIRE = "Fire";
	}
	
	public class AnimationParameters {
		public const string GO_UP = "GoUp";
		public const string GO_DOWN = "GoDown";
		public const string GO_BACK = "GoBack";
		public const string TURN = "Turn";
		public const string DASH = "Dash";
		public const string DASHING = "Dashing";
		public const string SHOOT = "Shoot";
		public const string CHARGED = "Charged";
		public const string ENERGY_SHOT = "EnergyShot";
	}

	public class States {
		public const string FLEEING = "Fleeing";
		public const string ATTACKING = "Attacking";
		public const string DODGING = "Dodging";
		public const string DYING = "Dying";
		public const string POSITIONING = "Positioning";
		public const string FIRING = "Firing";
	}
}
