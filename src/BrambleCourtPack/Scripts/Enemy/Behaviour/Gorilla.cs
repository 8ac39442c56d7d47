/*
 * Drives the gorilla mount: it waits at returnPoint, jumps to a first branch, hops between linked
 * branches and jumps back to the ground. Entry callbacks such as OnPreparing and OnHopping set up
 * each phase, while prepare, jump and back advance it by Time.deltaTime and signal the state
 * machine when done. Charging begins when the yell ends. It shortens waits and jumps, aims hops at
 * the knight and makes hits count against the gorilla's own counter; otherwise hits pass to the
 * elf. Landings, hops and facing changes are forwarded to the Elf, which calls back through
 * elfStay, elfJumps, elfMount and elfCalls.
 */
using UnityEngine;

using GryphonKnight;
using MelteLor.FX;

public class Gorilla : MonoBehaviour {

	private class AnimationTriggers {
		public const string STAND = "Stand";
		public const string ON_TREE = "OnTree";
		public const string JUMP = "Jump";
		public const string HURT = "Hurt";
		public const string STUN = "Stun";
		public const string REACH_GROUND = "ReachGround";
		public const string RETURN = "ReturnToElf";
		public const string ATTACK = "Attack";
		public const string BODY_ATTACK = "BodyAttack";
		public const string YELL = "Yell";
		public const string ATTACK_HOP = "AttackHop";
	}

	private enum Moves {
		JUMP = 0,
		RETURN = 1,
		PREPARE = 2
	}

	public float stunDuration = 0.5f;
	public float gorillaStunDuration = 2.0f;
	public int hitsToStop;

	public string extraDamageProjectileName = "";
	public float extraDamageMultiplier = 1.0f;

	private enum StateParameters {
		TIME_TO_JUMP = 0,
		REACH = 1,
		ELF_STAY = 2,
		ELF_JUMP = 3,
		ELF_MOUNT = 4,
		RETURN = 5
	}

	/// <summary>
	/// One perch, holding the object to jump to and the indexes into branches that it links to.
	/// </summary>
	[System.Serializable]
	public class Branch {
		public GameObject branch;
		public int[] linksIndexes;

		/// <summary>
		/// Random.Range with ints excludes the top, so any entry of linksIndexes can be picked. The
		/// array must hold at least one entry.
		/// </summary>
		public int getRandomLinkIndex() {
			return linksIndexes[Random.Range(0, linksIndexes.Length)];
		}

		public Vector2 distanceFrom(Transform other) {
			// Offset from other to the branch; converting to Vector2 drops z.
			return branch.transform.position - other.position;
		}
	}

	public Elf elf;
	public GameObject returnPoint;
	public int firstBranchIndex;
	public GameObject smokeFX;
	public GameObject smokeFXPivot;
	public Color glowFXColor;

	public bool hitChangeColorOnly;

	public float timeBetweenJumps;
	public float chargeTimeBetweenJumps;
	public float jumpDuration;
	public float jumpVerticalSpeed;
	public float chargeMultiplier;

	public Branch[] branches;

	private Animator animator;
	private MelteLor.Moveset moveset;
	private MelteLor.StateMachine stateMachine;

	private const float Z_OFFSET = 0.0f;

	public bool isOnATree {get {return _isOnATree;}}
	public bool isWaiting {get {return _isWaiting;}}
	public bool isPreparingToJump {get {return _isPreparingToJump;}}

	private bool isCharging;
	private bool _isOnATree;
	private bool isAttacking;
	/// <summary>
	/// Starts true, so the elf sees the gorilla as waiting before the first mount.
	/// </summary>
	private bool _isWaiting = true;

	/// <summary>
	/// Current target branch; getNextBranch reads its links, so OnJumping must set it before the
	/// first hop.
	/// </summary>
	private Branch nextBranch;
	private float timeToJump;
	private bool _isPreparingToJump;
	private float jumpAcceleration;
	private float horizontalJumpSpeed;
	private float realJumpDuration;

	/// <summary>
	/// Counts down from gorillaStunDuration while stunned and is refilled when the stun ends.
	/// </summary>
	private float gorillaStunDurationCount;

	private bool isStun;

	private float startingZPosition;

	/// <summary>
	/// Charge hits left: set to hitsToStop by elfJumps and reduced only while charging.
	/// </summary>
	private int hits;

	// Use this for initialization
	void Awake () {
		animator = GetComponent<Animator>();
		moveset = GetComponent<MelteLor.Moveset>();
		stateMachine = GetComponent<MelteLor.StateMachine>();

		startingZPosition = transform.position.z;

		gorillaStunDurationCount = gorillaStunDuration;
	}

	void Start() {
		lookToKnight();
	}

	// Update is called once per frame
	void Update () {
		// Keeps facing the knight while waiting on a branch to jump.
		if (isOnATree && isPreparingToJump) {
			lookToTarget(GryphonKnight.GryphonKnight.instance.transform.position);
		}
		
		// The stun starts in back() when the gorilla lands with STUN set, and the bool is cleared
		// once the count reaches 0. With the default 2.0 it lasts two seconds of scaled time.
		if (isStun) {
			gorillaStunDurationCount -= Time.deltaTime;
			if (gorillaStunDurationCount <= 0) {
				isStun = false;
				gorillaStunDurationCount = gorillaStunDuration;
				animator.SetBool(AnimationTriggers.STUN, false);
			}
		}
	}

	void OnWaiting() {
		transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition);
		moveset.clearMoveset();
		// If already charging, skips the wait and fires ELF_JUMP at once.
		if (isCharging) {
			stateMachine.setTrigger((int)StateParameters.ELF_JUMP);
		}
	}

	void OnPreparing() {
		_isPreparingToJump = true;
		float time;
		// Charging uses chargeTimeBetweenJumps, and prepare() then counts TIME_TO_JUMP down each
		// frame.
		if(isCharging) {
			time = chargeTimeBetweenJumps;
		}
		else {
			time = timeBetweenJumps;
		}
		
		stateMachine.setFloat((int)StateParameters.TIME_TO_JUMP, time);
		moveset.activateMove((int)Moves.PREPARE);
	}

	void OnHopping() {
		_isPreparingToJump = false;
		// The target is chosen and faced here, while the hop itself launches in
		// OnLeaveTreeAnimationEnd.
		nextBranch = getNextBranch();
		elf.leaveTree();
		lookToTarget(nextBranch.branch.transform.position);
		animator.SetBool(AnimationTriggers.ON_TREE, false);
	}

	void OnJumping() {
		transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition - Z_OFFSET);
		// The first jump always goes to firstBranchIndex; later hops follow links.
		nextBranch = branches[firstBranchIndex];
		jump(nextBranch.distanceFrom(transform));
		lookToTarget(nextBranch.branch.transform.position);
		moveset.activateMove((int)Moves.JUMP);
	}

	void OnReturning() {
		animator.SetBool(AnimationTriggers.ON_TREE, false);
		transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition - Z_OFFSET);
		// Charging ends before the launch, so the return jump uses the normal duration.
		isCharging = false;
		moveset.clearMoveset();
		animator.SetTrigger(AnimationTriggers.RETURN);
		Vector2 distance = returnPoint.transform.position - transform.position;
		jump(distance);
		moveset.activateMove((int)Moves.RETURN);
	}

	void OnTriggerStay2D(Collider2D other) {
		if (other != null) {
			// Stay catches a knight still inside the trigger once the previous attack has cleared
			// isAttacking.
			if (other.tag == "Player" && !isAttacking) {
				attack(other);
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other != null) {
			// Both projectile tags deal 1 damage before any multiplier.
			if (other.tag == "Projectile" || other.tag == "SquireProjectile") {
				takeDamage(1, other.gameObject);
			}
		}
		
		if (other != null) {
			if (other.tag == "Player" ) {
				attack(other);
			}
		}
	}

	private void attack(Collider2D other) {
		// isAttacking blocks overlapping attacks, and the collider stays off until an animation
		// end handler runs.
		if (!isAttacking) {
			if (other.GetComponent<KnightHurtBox>() != null) {
				isAttacking = true;
				GetComponent<Collider2D>().enabled = false;
				if (isCharging) {
					GetComponent<Rigidbody2D>().velocity = new Vector2(0 , 0);
					moveset.clearMoveset();
				}
				// On the ground and not charging, it plays ATTACK_HOP. On a branch, it plays
				// ATTACK. Charging in the air, it stuns the knight for stunDuration and plays
				// BODY_ATTACK.
				if(!isOnATree && !isCharging) {
					animator.SetTrigger(AnimationTriggers.ATTACK_HOP);
				}
				else if (isOnATree) {
					animator.SetTrigger(AnimationTriggers.ATTACK);
				}
				else {
					GryphonKnight.GryphonKnight.instance.stun(stunDuration);
					GryphonKnight.GryphonKnight.instance.GetComponent<KnightActor>().startHurtLoopKnight(false, stunDuration);
					animator.SetTrigger(AnimationTriggers.BODY_ATTACK);
				}
			}
			else if(!isCharging) {
				isAttacking = true;
				GetComponent<Collider2D>().enabled = false;
				if (isOnATree) {
					animator.SetTrigger(AnimationTriggers.ATTACK);
				} 
				else {
					animator.SetTrigger(AnimationTriggers.ATTACK_HOP);
				}
			}
		}
	}

	void OnLeaveTreeAnimationEnd() {
		// Skips the hop when the collider was turned off and no attack is running, for example
		// after elfCalls or a charge knockdown.
		if (GetComponent<Collider2D>().enabled || isAttacking){
			transform.position = new Vector3(transform.position.x, transform.position.y, startingZPosition - Z_OFFSET);
			_isOnATree = false;
			jump(nextBranch.distanceFrom(transform));
			moveset.activateMove((int)Moves.JUMP);
		}
	}

	void OnHurtingAnimationEnd() {
		stateMachine.setBoolean((int)StateParameters.RETURN, true);
	}

	void OnBodyAttackAnimationEnd() {
		isAttacking = false;
		stateMachine.setBoolean((int)StateParameters.RETURN, true);
	}

	void OnAttackAnimationEnd() {
		isAttacking = false;
		// A charging attack ends in a return; otherwise the collider comes back and hopping goes
		// on.
		if (isCharging) {
			stateMachine.setBoolean((int)StateParameters.RETURN, true);
		}
		else {
			GetComponent<Collider2D>().enabled = true;
		}
	}

	void OnHopAttackAnimationEnd() {
		isAttacking = false;
		GetComponent<Collider2D>().enabled = true;
	}

	void OnStandAnimation() {
		_isWaiting = true;
		// Takes x scale -1 while waiting on the ground.
		transform.localScale = new Vector3(-1, 1, 1);
	}

	void OnJumpingAnimationEnd() {
		stateMachine.setTrigger((int)StateParameters.ELF_MOUNT);
		Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
		// Lets the riding elf play its mount animation as the gorilla leaves the ground.
		elf.jumpFromGround();
	}

	void OnYellingAnimationEnd() {
		// Charging starts only here, after the yell that elfJumps triggers.
		isCharging = true;
		stateMachine.setTrigger((int)StateParameters.ELF_JUMP);
	}

	public void prepare() {
		// TIME_TO_JUMP was set in OnPreparing, and each call subtracts one frame's time.
		stateMachine.addFloat((int)StateParameters.TIME_TO_JUMP, -Time.deltaTime);
	}

	public void back() {
		// Uses the same arc stepping as jump(). On arrival it snaps to returnPoint, starts the
		// stun if a knockdown set STUN, clears RETURN and fires REACH.
		if (realJumpDuration > 0) {
			realJumpDuration -= Time.deltaTime;
			GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, GetComponent<Rigidbody2D>().velocity.y + jumpAcceleration * Time.deltaTime);
		}
		else {
			transform.position = returnPoint.transform.position;
			GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			animator.SetTrigger(AnimationTriggers.REACH_GROUND);
			if (animator.GetBool(AnimationTriggers.STUN)) {
				isStun = true;
			}
			Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
			stateMachine.setBoolean((int)StateParameters.RETURN, false);
			stateMachine.setTrigger((int)StateParameters.REACH);
		}
	}

	public void jump() {
		if (realJumpDuration > 0) {
			realJumpDuration -= Time.deltaTime;
			GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, GetComponent<Rigidbody2D>().velocity.y + jumpAcceleration * Time.deltaTime);
		}
		else if(!_isOnATree) {
			_isOnATree = true;
			transform.position = nextBranch.branch.transform.position;
			GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			animator.SetBool(AnimationTriggers.ON_TREE, true);
			stateMachine.setTrigger((int)StateParameters.REACH);
			elf.reachTree();
			lookToTarget(GryphonKnight.GryphonKnight.instance.transform.position);
		}
	}

	public void lookToKnight() {
		lookToTarget(GryphonKnight.GryphonKnight.instance.transform.position);
	}

	public void elfStay() {
		// Ignored unless the gorilla is on a branch.
		if (isOnATree) {
			stateMachine.setTrigger((int)StateParameters.ELF_STAY);
		}
	}

	public void elfJumps() {
		moveset.clearMoveset();
		animator.SetTrigger(AnimationTriggers.YELL);
		// Refills the charge hit counter for the run that starts after the yell.
		hits = hitsToStop;
	}

	public void elfMount() {
		_isWaiting = false;
		GetComponent<Collider2D>().enabled = true;
		animator.SetTrigger(AnimationTriggers.JUMP);
	}

	public void elfCalls() {
		// Only a charging or perched gorilla answers: it stops, turns off its collider and sets
		// RETURN.
		if (isCharging || isOnATree) {
			_isWaiting = false;
			GetComponent<Collider2D>().enabled = false;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			moveset.clearMoveset();
			stateMachine.setBoolean((int)StateParameters.RETURN, true);
		}
	}

	public void takeDamage(int damage, GameObject source) {
		// With a multiplier of 1.6, 1 damage becomes RoundToInt(1.6) = 2 for matching projectile
		// names.
		if (source.name.Contains(extraDamageProjectileName)) {
			damage = Mathf.RoundToInt(damage * extraDamageMultiplier);
		}
		// While charging, damage goes to the gorilla's own counter. At 0 or below it is knocked
		// down with STUN set, so the stun starts when the return jump lands.
		if (isCharging) {
			hits -= damage;
			if (!hitChangeColorOnly) {
				TimedGlow.instance.glow(new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>()), glowFXColor, 0.1f);
			}
			else {
				TimedGlow.instance.glow(new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>()), glowFXColor, 0.1f, true);
			}
			if (hits <= 0) {
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				moveset.clearMoveset();
				GetComponent<Collider2D>().enabled = false;
				animator.SetTrigger(AnimationTriggers.HURT);
				animator.SetBool(AnimationTriggers.STUN, true);
				animator.SetBool(AnimationTriggers.ON_TREE, false);
			}
		}
		else {
			elf.hit();
		}
		
		// This flash runs for every hit, charging or not.
		if (!hitChangeColorOnly) {
			TimedGlow.instance.glow(new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>()), glowFXColor, 0.1f);
		}
		else {
			TimedGlow.instance.glow(new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>()), glowFXColor, 0.1f, true);
		}
	}

	private void jump(Vector2 d) {
		float multiplier = 1.0f;
		if (isCharging) {
			multiplier = chargeMultiplier;
		}
		// With jumpDuration 1 and chargeMultiplier 2, charging gives 0.5 s. For d (4,-1) and
		// jumpVerticalSpeed 6, the x speed is 8 and a = ((-1/0.5) - 6)/0.5*2 = -32, so 3 - 4 gives
		// -1.
		realJumpDuration = jumpDuration * (1/multiplier);
		horizontalJumpSpeed = d.x/realJumpDuration;
		jumpAcceleration = ((d.y/realJumpDuration) - jumpVerticalSpeed)/realJumpDuration*2;
		GetComponent<Rigidbody2D>().velocity = new Vector2(horizontalJumpSpeed, jumpVerticalSpeed);
		_isOnATree = false;
		_isPreparingToJump = false;
	}

	private void lookToTarget(Vector2 target) {
		// Takes scale -1 when the target lies at a smaller x than the gorilla, and +1 otherwise.
		// The riding elf then copies the new facing.
		bool isTheTargetRight = transform.position.x > target.x;
		transform.localScale = new Vector3(isTheTargetRight ? -1 : 1, 1, 1);
		elf.follow();
	}

	private Branch getNextBranch() {
		if (!isCharging) {
			// Calm hops pick a random link.
			return branches[nextBranch.getRandomLinkIndex()];
		}
		else {
			// Charging picks the linked branch nearest the knight, and the strict > keeps the
			// earlier one on a tie.
			Branch closestBranch = branches[nextBranch.linksIndexes[0]];
			foreach (int branchIndex in nextBranch.linksIndexes) {
				if (closestBranch.distanceFrom(GryphonKnight.GryphonKnight.instance.transform).magnitude > 
				    branches[branchIndex].distanceFrom(GryphonKnight.GryphonKnight.instance.transform).magnitude) {
					closestBranch  = branches[branchIndex];
				}
			}
			return closestBranch;
		}
	}
}
