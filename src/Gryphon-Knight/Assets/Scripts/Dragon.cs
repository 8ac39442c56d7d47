/*
 * Runs a boss enemy as a state machine driven by attackKind, which Update checks every frame once
 * startFight sets activated. chooseMove picks an eye, claw or breath attack on a timer, or a
 * headbutt when a player passes a limit. Animation event methods spawn the projectiles, blocks and
 * effects and then hand control back to NO_ATTACK. OnHit breaks a horn at each quarter of starting
 * HP and turns on harder settings at the second. OnDeath holds the ending until the head is back
 * at its starting height, and pending shooters are released one at a time from shooterBuffer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dragon : MonoBehaviour 
{


	public GameObject breathModel;
	public MainCameraBahavior mainCamera;
	public GameObject clawPunchFX;
	public GameObject blockModel;
	public GameObject shooterModel;
	public float timeBetweenShooter = 0.3f;
	public GameObject hornFX1;
	public GameObject hornFX2;
	public GameObject hornFX3;
	public GameObject smokeExplosionFX;
	public GameObject headFallingFX;

	/// <summary>
	/// Seconds between move choices; chooseMove counts ROFCounter down from this and each attack
	/// resets it.
	/// </summary>
	public float ROF = 5.0f;
	/// <summary>
	/// Random.Range with ints excludes the maximum, so with 3 and 5 the dragon makes 3 or 4 other
	/// moves before each breath attack.
	/// </summary>
	public int minimumMovesToBreath = 3;
	public int maximumMovesToBreath = 5;
	public float breathQuantity = 3.0f;
	public float breathQuantityHard = 6.0f;
	public float breathInterval = 0.75f;
	public float breathSpeed = 1.0f;
	public int consecutiveClaw = 2;
	public int consecutiveEye = 2;
	public int blockQuantity = 2;
	public int blockQuantityHard = 3;
	public float blockInterval = 1.0f;
	public int blockFalls = 2;
	public int blockFallsHard = 3;
	public int shooterQuantity = 1;
	public int shooterQuantityHard = 2;

	/// <summary>
	/// A quarter of the starting HP; with 100 HP it is 25, so horns break once HP drops below 75,
	/// 50 and 25.
	/// </summary>
	private int damageThreshold;
	private Vector3 breathLimitUp;
	private Vector3 breathLimitDown;
	private Vector3 headbuttLimit;

	private GameObject claws;
	/// <summary>
	/// HP at the last horn break; it starts at full HP so the first threshold can trigger.
	/// </summary>
	private int lastThreshold;

	private int eyeCount = 0;
	private int clawCount = 0;

	private bool activated = false;
	private AttackTypes attackKind = AttackTypes.NO_ATTACK;

	private float ROFCounter;
	private float breathCounter;
	private float breathROFCounter;
	private int movesToBreath;
	private GameObject breathPivot;
	private bool shouldBreath = false;
	private bool shouldReposition = false;
	private Vector3 startingPosition;
	private float repositionTime;

	private float blockIntervalCounter;
	private int blockFallCounter;
	private bool blocksFalling = false;

	private bool shouldKnockback = false;

	private GameObject root;
	/// <summary>
	/// -1 means no knockback is running, and Update counts it down only while it is zero or more.
	/// </summary>
	private float knightHeadbuttedCounter = -1; 

	private float timeBetweenShootersCounter = 0;

	/// <summary>
	/// Shooters made by OnEyeAnimationEvent wait here inactive until Update releases them.
	/// </summary>
	private Queue<GameObject> shooterBuffer;

	private bool dying = false;

	/// <summary>
	/// Update has no case for HEADBUTTING, WAITING_ANIMTION or DEAD, so in those states the dragon
	/// does nothing until an animation event or OnDeath changes attackKind.
	/// </summary>
	private enum AttackTypes
	{
		NO_ATTACK,
		EYE_ATTACK,
		BREATH_ATTACK,
		CLAW_ATTACK,
		BREATHING,
		REPOSITIONING,
		HEADBUTTING,
		WAITING_ANIMTION,
		DEAD
	}


	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");

		breathPivot = transform.Find("BreathPivot").gameObject;

		claws = transform.Find("ClawPivot").gameObject;

		// Integer division, so any remainder of HP is dropped.
		damageThreshold = GetComponent<Enemy.Enemy>().HP / 4;
		lastThreshold = GetComponent<Enemy.Enemy>().HP;
		ROFCounter = ROF;
		breathCounter = breathQuantity;
		movesToBreath = Random.Range(minimumMovesToBreath , maximumMovesToBreath);
		blockFallCounter = blockFalls;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(activated)
		{
			switch(attackKind)
			{
				case AttackTypes.NO_ATTACK:
					chooseMove();
					break;
				
				case AttackTypes.REPOSITIONING:
					reposition();
					break;

				case AttackTypes.EYE_ATTACK:
					eyeAttack();
					break;

				case AttackTypes.CLAW_ATTACK:
					clawAttack();
					break;

				case AttackTypes.BREATH_ATTACK:
					breathAttack();
					break;

				case AttackTypes.BREATHING:
					updateBreath();
					break;
				default:
					break;
			}
		}

		// Block waves keep falling whether or not the fight is activated; dropBlocks decides when
		// they stop.
		if(blocksFalling)
		{
			blockIntervalCounter -= Time.deltaTime;
			if(blockIntervalCounter < 0)
			{
				dropBlocks();
				blockIntervalCounter = blockInterval;
			}
		}


		if(knightHeadbuttedCounter >= 0)
		{
			knightHeadbuttedCounter -= Time.deltaTime;
			if(knightHeadbuttedCounter <= 0)
			{
				GryphonKnight.GryphonKnight.instance.SendMessage("resumeInput");
				GryphonKnight.GryphonKnight.instance.SendMessage("followCamera");
			}
		}

		// The counter keeps falling below zero between waves, so the first shooter of a new batch
		// can go out at once.
		timeBetweenShootersCounter -= Time.deltaTime;

		// At most one shooter is activated per timeBetweenShooter seconds.
		if(shooterBuffer != null
			&& shooterBuffer.Count > 0 
			&& timeBetweenShootersCounter <= 0
			&& activated)
		{
			shooterBuffer.Dequeue().SetActive(true);
			timeBetweenShootersCounter = timeBetweenShooter;
		}

	}

	private void startFight()
	{
		// These marker objects sit beside the dragon under its parent: the two bounds of the
		// breath sweep and the x position that triggers a headbutt.
		breathLimitUp = transform.parent.Find("HeadLimitUp").position;
		breathLimitDown = transform.parent.Find("HeadLimitDown").position;
		headbuttLimit = transform.parent.Find("HeadbuttLimit").position;
		startingPosition = transform.parent.position;
		activated = true;
	}

	private void chooseMove()
	{
		ROFCounter -= Time.deltaTime;

		// Checked every frame while idle, but if the move timer also expires in the same frame the
		// attack chosen below replaces HEADBUTTING.
		if(GryphonKnight.GryphonKnight.instance.transform.position.x > headbuttLimit.x
			|| (GryphonKnight.GryphonKnight.instance.CoopEnabled 
			&& GryphonKnight.GryphonKnight.instance.CoopAvatar.transform.position.x > headbuttLimit.x))
		{
			attackKind = AttackTypes.HEADBUTTING;
		}

		if(ROFCounter < 0)
		{
			// x runs from 0 to 99, so either side is an even chance; the counters then cap
			// repeats, so with consecutiveEye 2 a third eye attack in a row becomes a claw attack.
			int x = Random.Range(0, 100);
			if(movesToBreath != 0)
			{
				if(x < 50)
				{
					if(eyeCount < consecutiveEye)
					{
						attackKind = AttackTypes.EYE_ATTACK;
					}
					else
					{
						attackKind = AttackTypes.CLAW_ATTACK;
					}
				}
				else
				{
					if(clawCount < consecutiveClaw)
					{
						attackKind = AttackTypes.CLAW_ATTACK;
					}
					else
					{
						attackKind = AttackTypes.EYE_ATTACK;
					}
				}
			}
			else
			{
				attackKind = AttackTypes.BREATH_ATTACK;
			}
			// Every chosen move counts down, including the breath, which drives it to -1 until
			// updateBreath sets a new count.
			movesToBreath--;
		}
		if(attackKind == AttackTypes.HEADBUTTING)
		{
			GetComponent<Animator>().SetBool("Headbutt" , true);
		}

	}

	private void eyeAttack()
	{
		GetComponent<Animator>().SetTrigger("EyeAttack");
		// Resetting the other counter makes only unbroken runs of the same attack count against
		// the limit.
		eyeCount++; clawCount = 0;
		// The dragon stays idle until waitingAnimationFinish sets NO_ATTACK again.
		attackKind = AttackTypes.WAITING_ANIMTION;
		ROFCounter = ROF;
	}

	private void clawAttack()
	{
		GetComponent<Animator>().SetTrigger("ClawAttack");
		clawCount++; eyeCount = 0;
		attackKind = AttackTypes.WAITING_ANIMTION;
		ROFCounter = ROF;
	}
	
	private void breathAttack()
	{
		// Rays are not fired until OnBreathAnimationEvent sets shouldBreath.
		GetComponent<Animator>().SetBool("BreathAttack" , true);
		attackKind = AttackTypes.BREATHING;
	}

	private void updateBreath()
	{
		// The parent moves by -breathSpeed, so a positive speed moves the head down; the claws are
		// moved the opposite way to offset this.
		transform.parent.Translate(new Vector3(0     ,-breathSpeed * Time.deltaTime,0));
		claws.transform.Translate(new Vector3(0,breathSpeed * Time.deltaTime,0));

		// Reversing only when past a bound and still heading past it makes the sign flip once, not
		// on every frame spent outside the bound.
		if((transform.parent.transform.position.y > breathLimitUp.y && breathSpeed < 0
			|| transform.parent.transform.position.y < breathLimitDown.y && breathSpeed > 0))
		{
			breathSpeed = -breathSpeed;
		}
			
		if(shouldBreath)
		{
			breathROFCounter -= Time.deltaTime;
			if(breathROFCounter < 0)
			{
				// This branch runs one interval after the last ray, so the breath ends only once
				// that ray's duration has passed.
				if(breathCounter <= 0)
				{
					GetComponent<Animator>().SetBool("BreathAttack" , false);
					attackKind = AttackTypes.REPOSITIONING;
					shouldReposition = true;
					ROFCounter = ROF;
					breathROFCounter = 0.0f;
					shouldBreath = false;
					breathCounter = breathQuantity;
					movesToBreath = Random.Range(minimumMovesToBreath , maximumMovesToBreath);

				}
				else
				{
					GameObject breath = (GameObject) Instantiate(breathModel , breathPivot.transform.position , breathPivot.transform.rotation);
					// The integer range is 75 to 124, so each ray lasts between 0.75 and 1.24
					// times its base duration.
					float randomOffSetDuration = (float)Random.Range(75,125);
					breath.GetComponent<Enemy.DeathRay>().duration *= randomOffSetDuration/100;
					breath.transform.localScale = new Vector3(-1,1,1);
					breath.transform.parent = this.gameObject.transform;
					breathCounter--;
					// The last ray waits only its own duration; others add breathInterval, so a 2
					// second ray with a 0.75 interval leaves 2.75 seconds before the next.
					if(breathCounter == 0)
					{
						breathROFCounter = breath.GetComponent<Enemy.DeathRay>().duration  ;
					}
					else
					{
						breathROFCounter = breath.GetComponent<Enemy.DeathRay>().duration + breathInterval;
					}

				}
			}
		}
	}

	private void reposition()
	{
		if(shouldReposition)
		{
			// Returning runs at 1.5 times the sweep speed, and the sign is set so the parent moves
			// toward startingPosition: a positive speed when above it, a negative one when below.
			breathSpeed *= 1.5f;
			if(transform.parent.transform.position.y > startingPosition.y)
			{
				if(breathSpeed < 0)
				{
					breathSpeed = -breathSpeed;
				}
			}
			else if(breathSpeed > 0)
			{
				breathSpeed = -breathSpeed;
			}

			// Travel time is distance over speed; 3 units at a speed of 1.5 takes 2 seconds.
			repositionTime = Mathf.Abs(startingPosition.y - transform.parent.transform.position.y)/Mathf.Abs(breathSpeed);
			shouldReposition = false;
		}

		transform.parent.Translate(new Vector3(0     ,-breathSpeed * Time.deltaTime,0));
		claws.transform.Translate(new Vector3(0,breathSpeed * Time.deltaTime,0));

		repositionTime -= Time.deltaTime;
		if(repositionTime <= 0)
		{
			// Snapping to the exact start removes drift from the timed motion, which OnDeath
			// relies on when it compares positions.
			transform.parent.transform.position = startingPosition;

			if(dying)
			{
				OnDeath();
			}
			else
			{
				// Undoes the 1.5 factor; on the dying path the speed is left changed.
				breathSpeed /= 1.5f;
				attackKind = AttackTypes.NO_ATTACK;
			}
		}
	}

	private void OnEyeAnimationEvent()
	{
		HashSet<int> validPositions  = new HashSet<int>();
		GameObject shooterPivots = transform.parent.parent.Find("ShooterPivots").gameObject;
		GameObject shooterSpawn = transform.Find("EyePivot").gameObject;

		int shooters = 0;
		int shootersQuantity = shooterQuantity;

		// Counts free pivots; a pivot holding a trap tagged Junk has it destroyed and detached,
		// and DetachChildren empties childCount at once since Destroy only takes effect later.
		foreach(Transform child in shooterPivots.transform)
		{
			if(child.transform.childCount == 0)
			{
				shooters ++;
			}
			else if(child.transform.Find("RotatingTrap(Clone)").tag == "Junk")
			{
				Destroy(child.transform.Find("RotatingTrap(Clone)").gameObject);
				child.DetachChildren();
				shooters ++;
			}
		}
		// Capping the request at the number of free pivots lets the random pick loop below finish.
		if(shootersQuantity > shooters)
		{
			shootersQuantity = shooters;
		}

		// Picks random child indices, found by name, until enough distinct empty pivots are in the
		// set.
		while(shootersQuantity > 0)
		{
			int y = Random.Range(0,shooterPivots.transform.childCount);

			if(shooterPivots.transform.Find(y.ToString()).childCount == 0)
			{
				if(validPositions.Add(y))
				{
					shootersQuantity--;
				}
	
			}
		}

		shooterBuffer = new Queue<GameObject>();

		foreach(int index in validPositions)
		{
			GameObject shooter = (GameObject) Instantiate(shooterModel , shooterSpawn.transform.position , shooterSpawn.transform.rotation);
			shooter.transform.parent = shooterPivots.transform.Find(index.ToString());
			shooter.GetComponent<DragonShooter>().targetPosition = shooterPivots.transform.Find(index.ToString()).position;

			shooter.SetActive(false);
			shooterBuffer.Enqueue(shooter);

		}

		// Zero lets Update release the first shooter on its next frame.
		timeBetweenShootersCounter = 0;
	}

	private void OnClawAnimationEvent()
	{
		// Drops the first wave now, and Update drops the rest every blockInterval seconds.
		mainCamera.shake(0.8f , 0.8f, Players.Both);
		dropBlocks();
		blockIntervalCounter = blockInterval;
		blocksFalling = true;
	}

	private void OnClawFXAnimationEvent()
	{
		// Spawns the punch effect at both the front and back claw.
		Instantiate(clawPunchFX , claws.transform.Find("Claw/FX").transform.position , claws.transform.Find("Claw/BackClaw/FX").transform.rotation);
		Instantiate(clawPunchFX , claws.transform.Find("Claw/BackClaw/FX").transform.position , claws.transform.Find("Claw/BackClaw/FX").transform.rotation);
	}

	private void OnHeadbuttAnimationEvent()
	{
		GetComponent<Animator>().SetBool("Headbutt" , false);
		if(dying)
		{
			attackKind = AttackTypes.NO_ATTACK;
			OnDeath();
		}
		else
		{
			attackKind = AttackTypes.NO_ATTACK;
			// Cuts 2 seconds off the wait before the next move after a headbutt.
			ROFCounter -= 2.0f;
		}
	}

	private void waitingAnimationFinish()
	{
		attackKind = AttackTypes.NO_ATTACK;
	}

	private void knockbackStart()
	{
		shouldKnockback = true;
	}

	private void knockbackEnd()
	{
		shouldKnockback = false;
		mainCamera.shake(1.0f, Players.Both);
	}

	/// <summary>
	/// With blockFalls 2, the claw event drops one wave (2 to 1), Update drops a second after
	/// blockInterval (1 to 0), and the next call resets the count and stops the waves.
	/// </summary>
	private void dropBlocks()
	{
		if(blockFallCounter > 0)
		{
			
			HashSet<int> validPositions = new HashSet<int>();
			GameObject blockPivots = transform.parent.parent.Find("BlockPivots").gameObject;

			for(int i = 0 ; i < blockQuantity ; i++)
			{
				int y = Random.Range(0 , blockPivots.transform.childCount);

				// Repeats the pick on a duplicate, so blockQuantity must not exceed the pivot
				// count or this loop never ends.
				if(!validPositions.Add(y))
				{
					i -= 1;
				}
			}

			foreach(int index in validPositions)
			{
				Instantiate(blockModel , blockPivots.transform.Find(index.ToString()).position , blockPivots.transform.Find(index.ToString()).rotation) ;
			}
			blockFallCounter--;
		}
		else
		{
			blockFallCounter = blockFalls;
			blocksFalling = false;
		}
	}

	private void OnBreathAnimationEvent()
	{
		shouldBreath = true;
	}
	private void OnHit()
	{
		// The else-if chain breaks at most one horn per hit, and lastThreshold keeps each horn
		// from breaking twice.
		int hp = GetComponent<Enemy.Enemy>().HP;
		Vector3 FXOffSet = new Vector3(0,0,0);

		if(attackKind == AttackTypes.BREATHING)
		{
			// Shifts the horn effects while the head is in the breath pose.
			FXOffSet.x += 0.5f;
		}

		if(hp < damageThreshold * 3 && lastThreshold > damageThreshold * 3)
		{
			Instantiate(hornFX1 , transform.Find("Horn1").transform.position + FXOffSet , transform.rotation);
			transform.Find("Horn1").GetComponent<Renderer>().enabled = false;
			transform.Find("BrokenHorn1").GetComponent<Renderer>().enabled = true;
			lastThreshold = hp;
		}
		else if(hp < damageThreshold * 2 && lastThreshold > damageThreshold * 2)
		{
			Instantiate(hornFX2 , transform.Find("Horn2").transform.position + FXOffSet  , transform.rotation);
			transform.Find("Horn2").GetComponent<Renderer>().enabled = false;
			transform.Find("BrokenHorn2").GetComponent<Renderer>().enabled = true;
			lastThreshold = hp;
			// Runs at most once, because lastThreshold then stays below the second threshold.
			hardMode();
		}
		else if(hp < damageThreshold && lastThreshold > damageThreshold)
		{
			Instantiate(hornFX3 , transform.Find("Horn3").transform.position  + FXOffSet  , transform.rotation);
			transform.Find("Horn3").GetComponent<Renderer>().enabled = false;
			transform.Find("BrokenHorn3").GetComponent<Renderer>().enabled = true;
			lastThreshold = hp;
		}
	}
		
	/// <summary>
	/// During a headbutt only dying is set and OnHeadbuttAnimationEvent calls this again; away from
	/// the start the head returns first and reposition calls it again; only at the start does the
	/// ending begin.
	/// </summary>
	private void OnDeath()
	{
		blocksFalling = false;
		GetComponent<Animator>().SetBool("BreathAttack" , false);

		if(attackKind == AttackTypes.HEADBUTTING)
		{
			dying = true;
		}
		else
		{
			// Unity's Vector3 equality is approximate, and reposition snaps the parent exactly to
			// startingPosition before calling back here.
			if(transform.parent.position == startingPosition)
			{
				root.BroadcastMessage("startCutscene" , "Ending");
				root.BroadcastMessage("OnBlink" , new object[]{0.0f,0.2f,0.4f,0.5f} );
				// Slows the whole game for the defeat sequence.
				Time.timeScale = 0.3f;
				transform.Find("BrokenHorn1").GetComponent<Renderer>().enabled = false; 
				transform.Find("BrokenHorn2").GetComponent<Renderer>().enabled = false; 
				transform.Find("BrokenHorn3").GetComponent<Renderer>().enabled = false; 
				transform.GetComponent<Animator>().SetBool("Defeat" , true);
				attackKind = AttackTypes.DEAD;
				mainCamera.shakeInfinity(0.5f , Players.Both);
				SendMessage("startQuakeSFX" , SendMessageOptions.DontRequireReceiver);
				GetComponent<Collider2D>().enabled = false;

				if(shooterBuffer != null)
				{
					// Drops shooters not yet released so none appear after defeat.
					shooterBuffer.Clear();
				}
	  			root.BroadcastMessage("OnBCDragonDefeated" , SendMessageOptions.DontRequireReceiver);

			}
			else
			{
				dying = true;
				attackKind = AttackTypes.REPOSITIONING;
				shouldReposition = true;
				// Returns at double speed, then 1.5 times that again inside reposition.
				breathSpeed *= 2;
				// Ends any ray still firing so it does not outlast the fight.
				if(transform.Find("DragonRay(Clone)") != null) transform.Find("DragonRay(Clone)").GetComponent<Enemy.DeathRay>().duration = 0.0f;
			}
		}
	}

	private void OnDeathAnimationEvent()
	{
		root.BroadcastMessage("OnBlink" , new object[]{0.0f,0.2f,0.4f,0.5f} );
	}

	private void OnDeathAnimationSmokeEvent()
	{
		Instantiate(smokeExplosionFX , transform.Find("FX").transform.position , transform.rotation);
	}

	private void OnDeathAnimationFallSmokeEvent()
	{
		Instantiate(headFallingFX , transform.Find("FX").transform.position , transform.rotation);
	}

	private void hardMode()
	{
		blockQuantity = blockQuantityHard;
		breathSpeed *= 1.1f;
		breathInterval *= 0.9f;
		breathQuantity = breathQuantityHard;
		blockFalls = blockFallsHard;
		shooterQuantity = shooterQuantityHard;
		// One eye attack in a row is now the limit, so eye attacks cannot repeat.
		consecutiveEye = 1;
	}

	private void OnTriggerEnter2D(Collider2D other) 
	{
		// Only hits while HEADBUTTING, inside the window opened by knockbackStart and closed by
		// knockbackEnd.
		if(other.tag == "PlayerBounds" 
			&& attackKind == AttackTypes.HEADBUTTING 
			&& shouldKnockback)
		{
			if(other.GetComponent<GryphonKnight.GryphonKnight>() != null)
			{	
				
				// The knight is pushed 2 units left over 0.2 seconds with input stopped, and
				// Update resumes input when this counter runs out.
				knightHeadbuttedCounter = 0.2f;
				GryphonKnight.GryphonKnight.instance.SendMessage("stopInput");
				other.GetComponent<GryphonKnight.KnightActor>().moveToPosition(GryphonKnight.GryphonKnight.instance.transform.position + new Vector3(-2,0,0), knightHeadbuttedCounter , GryphonKnight.GryphonKnight.instance.playerFacingRight, true);

			}

			if(other.GetComponent<CoopAvatar>() != null)
			{
				other.GetComponent<CoopAnimator>().moveToPosition(GryphonKnight.GryphonKnight.instance.CoopAvatar.transform.position + new Vector3(-2,0,0), 0.2f);
			}
		}
	}
}
