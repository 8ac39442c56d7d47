/*
 * Runs a three-phase boss. Once activated, it moves to a preset spot, runs a green bouncing, red
 * charging or purple jumping pattern, then draws another colour and moves again. Update is the
 * hub: while the boss is visible it fires the shot pivots in turn, and each frame it either steps
 * a timed move or hands control to the current colour's update. moveToPosition starts a move; on
 * arrival the boss either resumes a red charge or calls setColorState to load the pattern's
 * counters. When a counter runs out, changeColor waits changeColorTime, draws the next colour and
 * starts a move, while OnHit and OnDeath react to damage.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using Enemy;

public class Wanyudo : MonoBehaviour
{
	/// <summary>
	/// Signed starting velocity of the green pattern; the live speed fields change sign on bounces,
	/// so Start copies their first values into the greenStarting fields.
	/// </summary>
	public float greenVerticalSpeed = 0;
	public float greenHorizontalSpeed = 0;
	public int greenBounceQuantity = 10;

	public float redHorizontalSpeed = 4;
	public float redRotationMaxSpeed = 100;
	public float redRotationTime = 1;
	public int redChargeQuantity = 3;
	public float redTimeToEnterBeforeCharge = 1.2f;

	public float purpleHorizontalSpeed = 2;
	public float purpleVerticalSpeed = 2;
	public float purpleGravity = 0;
	public int purpleJumpQuantity = 4;

	/// <summary>
	/// Seconds between shots; the countdown only runs while the sprite is visible.
	/// </summary>
	public float rateOfFire = 2;

	public GameObject shotProjectile;
	/// <summary>
	/// Pivots fire one at a time in list order, wrapping to the first; OnDeath indexes four of them
	/// directly.
	/// </summary>
	public List<GameObject> shotPivotList = new List<GameObject>();

	/// <summary>
	/// Each position list is read at index 0 when the knight is left of the boss and at index 1
	/// otherwise; red also uses both x values to re-enter after a charge.
	/// </summary>
	public List<GameObject> greenPositions = new List<GameObject>();
	public List<GameObject> redPositions = new List<GameObject>();
	public List<GameObject> purplePositions = new List<GameObject>();

	//UNUSED
	public GameObject finishingPosition;

	/// <summary>
	/// Seconds for each move between colours; moveToPosition divides the distance by it.
	/// </summary>
	public float timeToReachNewPosition = 1;

	public float changeColorTime = 0.5f;

	private GameObject root;
	
	private int bounceCounter = 0;
	private int chargeCounter = 0;
	private int jumpCounter = 0;
	private float rofCounter;
	private int shotPivotCounter = 0;
	
	/// <summary>
	/// 0 is green, 1 red, 2 purple; sent to the Animator's Color parameter on each change.
	/// </summary>
	private int colorState = 0;

	private float greenStartingVerticalSpeed;
	private float greenStartingHorizontalSpeed;
	private float purpleStartingHorizontalSpeed;

	private MainCameraBahavior _mainCamera;
	private GryphonKnight.GryphonKnight _knight;

	private Animator animator;

	private Rigidbody2D rigidBody;
	
	private WanyudoWheel wheel;
	
	private bool activated;

	/// <summary>
	/// One eighth of the starting HP; fires vanish below 5, 4, 3, 2 and 1 times this value.
	/// </summary>
	private int damageThreshold;
	/// <summary>
	/// HP at the last fire vanish; it starts at two thirds of max HP, above the first step at five
	/// eighths, so that step can still be crossed.
	/// </summary>
	private int lastThreshold;

	private float changeColorCounter;

	private float currentVerticalSpeed;

	private float timeToReach;
	private Vector2 currentVelocity;
	private Vector2 destination;
	private bool moving = false;
	private bool chargingUp = false;
	private bool charging = false;
	/// <summary>
	/// Wheel speed during moves and the floor of the red charge-up ramp.
	/// </summary>
	private float standardRotationSpeed = 25;
	private float rotationStartingTime;
	/// <summary>
	/// Set when a red charge ends, so that arrival resumes the red pattern instead of calling
	/// setColorState.
	/// </summary>
	private bool moveWithinColorState = false;
	private float startingHorizontalScale;
	/// <summary>
	/// Colours not yet used in this round; green is left out at first because the fight opens in
	/// green, and the list refills with all three once empty.
	/// </summary>
	private List<int> remainingColorStates = new List<int>() {1,2};

	private void Start ()
	{
		root = GameObject.Find("Root");

		animator = transform.GetComponent<Animator>();
		rigidBody = GetComponent<Rigidbody2D>();
		_mainCamera = Camera.main.GetComponent<MainCameraBahavior>();

		wheel = transform.Find("Wanyudo_Wheel").GetComponent<WanyudoWheel>();

		greenStartingHorizontalSpeed = greenHorizontalSpeed;
        greenStartingVerticalSpeed = greenVerticalSpeed;
		purpleStartingHorizontalSpeed = purpleHorizontalSpeed;
		_knight = GryphonKnight.GryphonKnight.instance;

		// Integer division: with HP 80, damageThreshold is 10 and lastThreshold is 160/3 = 53.
		damageThreshold = GetComponent<Enemy.Enemy>().HP/8;
		lastThreshold = 2 * GetComponent<Enemy.Enemy>().HP/3;

		changeColorCounter = changeColorTime;

		// Facing is the sign of the x scale, so this magnitude serves both directions.
		startingHorizontalScale = transform.localScale.x;
		rofCounter = rateOfFire;
	}

	private void Update ()
	{
		if(!activated)
		{
			return;
		}
		// Shots count down even during moves, as long as the sprite is on screen.
		if(GetComponent<SpriteRenderer>().isVisible){	
			rofCounter -= Time.deltaTime;
			if(rofCounter <= 0)
			{
				shoot();
			}
		}

		if(!moving)
		{
			switch (colorState)
			{
				case 0:
					greenUpdate();
					break;

				case 1:
					redUpdate();
					break;

				case 2:
					purpleUpdate();
					break;

				default:
					break;
			}
		}
		else
		{
			if(timeToReach <= 0)
			{ 
				// Snap to the exact destination, since the per-frame steps of currentVelocity *
				// deltaTime can overshoot or stop short.
				transform.position = new Vector3(destination.x,destination.y,transform.position.z);
				moving = false;
				
				if(moveWithinColorState)
				{
					
					// After the last red charge chargeCounter is 0, so the boss only re-enters and
					// redUpdate then waits out changeColorCounter.
					if(chargeCounter > 0)
					{
						chargingUp = true;
						rotationStartingTime = Time.time;
						root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Accelerate",this.gameObject);
					}
					moveWithinColorState = false;
					
				}
				else
				{
					// A move from changeColor or startFight has ended, so start the chosen
					// pattern.
					setColorState ();
				}
			}
			else
			{
				timeToReach -= Time.deltaTime;
				transform.Translate (currentVelocity * Time.deltaTime);
			}
		}
	}

	private void greenUpdate()
	{
		if(bounceCounter > 0)
		{
			// Each edge check also requires motion toward that edge, so a frame spent still past
			// the bound does not bounce or count twice.
			if(transform.position.y + 0.55f > _mainCamera.topBound && greenVerticalSpeed > 0)
			{
				greenVerticalSpeed = -greenStartingVerticalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				bounceCounter--;
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			if(transform.position.y - 0.65f < _mainCamera.bottomBound && greenVerticalSpeed < 0)
			{
				greenVerticalSpeed =  greenStartingVerticalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				bounceCounter--;
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			if(transform.position.x + 0.7f > _mainCamera.rightBound && greenHorizontalSpeed > 0)
			{
				greenHorizontalSpeed = greenStartingHorizontalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				bounceCounter--;
				faceKnight(true);
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			if(transform.position.x - 0.7f < _mainCamera.leftBound && greenHorizontalSpeed < 0)
			{
				greenHorizontalSpeed = -greenStartingHorizontalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				bounceCounter--;
				faceKnight(true);
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			
			// Velocity is reapplied every frame, so the physics body keeps the signed speeds.
			rigidBody.velocity = new Vector2(greenHorizontalSpeed, greenVerticalSpeed);
			
		}
		else if(changeColorCounter >= 0)
		{
			// With bounces spent, wait changeColorTime before drawing a new colour.
			changeColorCounter -= Time.deltaTime;
		}
		else
		{
			changeColor();
		}
	}

	private void redUpdate()
	{
		if(chargingUp)
		{
			// Wheel speed ramps linearly; with 25, 100 and a 1 s time, 0.5 s in gives 25 + 75 *
			// 0.5 = 62.5.
			float percentageTime = (Time.time - rotationStartingTime) / redRotationTime;
			setWheelRotation(standardRotationSpeed + (redRotationMaxSpeed - standardRotationSpeed) * Mathf.Clamp(percentageTime, 0, 1));
			if(percentageTime >= 1)
			{
				float facing;
				// Charge toward the camera centre so the boss crosses the screen.
				if(transform.position.x < _mainCamera.transform.position.x) {
					facing = redHorizontalSpeed;
				} else {
					facing =  - redHorizontalSpeed;
				}

				rigidBody.velocity = new Vector2 (facing, 0);
				chargingUp = false;
				charging = true;
				_mainCamera.shakeInfinity(.5f, Players.Both);
			}
		}
		else if(charging)
		{
			// A charge ends once the sprite leaves the view.
			if (!GetComponent<SpriteRenderer>().isVisible)
			{
				charging = false;
				_mainCamera.stopShake();

				// With redChargeQuantity 3 the counter goes 2, 1, 0; each value leaves
				// moveWithinColorState set, but arrival charges again only above 0, giving three
				// charges in all.
				chargeCounter--;

				if(chargeCounter >= 0)
				{
					moveWithinColorState = true;
				}

				// Shift 1.1 toward the camera's vertical centre and 3 further out sideways, so the
				// next run uses another lane and starts from off screen.
				float heightOffset;
				if(transform.position.y > _mainCamera.transform.position.y)
				{
					heightOffset = -1.1f;
				}
				else
				{
					heightOffset = 1.1f;
				}

				float leftOrRight;
				if(transform.position.x > _mainCamera.transform.position.x)
				{
					leftOrRight = 3;
				}
				else
				{
					leftOrRight = -3;
				}

				transform.position = new Vector2(transform.position.x + leftOrRight, transform.position.y + heightOffset);

				// Re-enter at redPositions[0]'s x when past it, else at redPositions[1]'s x,
				// keeping the new lane's height; arrival then restarts the charge-up.
				if(transform.position.x > redPositions[0].transform.position.x)
				{
					moveToPosition(new Vector2(redPositions[0].transform.position.x, transform.position.y), redTimeToEnterBeforeCharge);
				}
				else
				{
					moveToPosition(new Vector2(redPositions[1].transform.position.x, transform.position.y), redTimeToEnterBeforeCharge);
				}
			}
		}
		else if(changeColorCounter >= 0)
		{
			changeColorCounter -= Time.deltaTime;
		}
		else
		{
			changeColor();
		}
	}

	private void purpleUpdate()
	{
		// Only floor landings use up a jump; side walls reverse the motion without counting.
		if(jumpCounter > 0)
		{
			if(transform.position.y - 0.65f < _mainCamera.bottomBound && currentVerticalSpeed < 0)
			{
				currentVerticalSpeed =  purpleVerticalSpeed;
				
				_mainCamera.shake(.1f, Players.Both);
				jumpCounter--;
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			// The applied x velocity is -purpleHorizontalSpeed, so a negative field means moving
			// right; hitting the right edge makes it positive to head left.
			if(transform.position.x + 0.7f > _mainCamera.rightBound && purpleHorizontalSpeed < 0)
			{
				purpleHorizontalSpeed = purpleStartingHorizontalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				faceKnight(true);
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}
			if(transform.position.x - 0.7f < _mainCamera.leftBound && purpleHorizontalSpeed > 0)
			{
				purpleHorizontalSpeed = -purpleStartingHorizontalSpeed;
				_mainCamera.shake(.1f, Players.Both);
				faceKnight(true);
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Bounce",this.gameObject);
			}

			// Vertical speed falls by purpleVerticalSpeed * purpleGravity per second.
			currentVerticalSpeed -= purpleVerticalSpeed * purpleGravity * Time.deltaTime;
			rigidBody.velocity = new Vector2(- purpleHorizontalSpeed, currentVerticalSpeed);
		} 
		else if(changeColorCounter >= 0)
		{
			changeColorCounter -= Time.deltaTime;
		}
		else
		{
			changeColor();
		}
	}

	private void changeColor()
	{
		changeColorCounter = changeColorTime;

		if(remainingColorStates.Count == 0)
		{
			remainingColorStates = new List<int>() {0,1,2};
		}
		
		// Reroll until the pick differs from the current colour. This ends because each chosen
		// colour is removed, so the current one is in the list only right after a refill, when two
		// other entries remain.
		int nextColorStateIndex = UnityEngine.Random.Range(0, remainingColorStates.Count);
        while (colorState == remainingColorStates[nextColorStateIndex])
        {
            nextColorStateIndex = UnityEngine.Random.Range(0, remainingColorStates.Count);
        }
		colorState = remainingColorStates[nextColorStateIndex];
		// Values are unique, so Remove drops exactly the picked entry.
		remainingColorStates.Remove(remainingColorStates[nextColorStateIndex]);
	
		GetComponent<Animator>().SetInteger("Color", colorState);
		root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_ChangeColor",this.gameObject);

		// setColorState runs once this move arrives.
		switch (colorState)
		{
			case 0:
				if( _knight.transform.position.x < this.transform.position.x )
			{
				moveToPosition(greenPositions[0].transform.position, timeToReachNewPosition);
			}
			else
			{
				moveToPosition(greenPositions[1].transform.position, timeToReachNewPosition);
			}
			break;

			case 1:
				if( _knight.transform.position.x < this.transform.position.x )
			{
				moveToPosition(redPositions[0].transform.position, timeToReachNewPosition);
			}
			else
			{
				moveToPosition(redPositions[1].transform.position, timeToReachNewPosition);
			}
			break;

			case 2:
				if( _knight.transform.position.x < this.transform.position.x )
			{
				moveToPosition(purplePositions[0].transform.position, timeToReachNewPosition);
			}
			else
			{
				moveToPosition(purplePositions[1].transform.position, timeToReachNewPosition);
			}
			break;
		}
	}

	private void setColorState()
	{
		// Only loads each pattern's starting state; the green and purple updates then rewrite the
		// velocity every frame.
		switch (colorState)
		{
			case 0:
				rigidBody.velocity = new Vector2(greenHorizontalSpeed, greenVerticalSpeed);
				bounceCounter = greenBounceQuantity;
			break;

			// Red starts its charge-up ramp at once, from the spot just reached.
			case 1:
				chargeCounter = redChargeQuantity;
				chargingUp = true;
				root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Accelerate",this.gameObject);
				rotationStartingTime = Time.time;
			break;

			case 2:
				jumpCounter = purpleJumpQuantity;
				currentVerticalSpeed = 0;
				rigidBody.velocity = new Vector2(purpleHorizontalSpeed, 0);
			break;

			default:
			break;
		}
	}
	
	/// <summary>
	/// Opens in green: arrival at greenPositions[0] runs setColorState while colorState is still 0.
	/// </summary>
	private void startFight()
	{
		activated = true;
		moveToPosition(greenPositions[0].transform.position, timeToReachNewPosition);
	}

	private void shoot()
	{
		shotPivotList[shotPivotCounter].GetComponent<Animator>().SetTrigger("Shoot");
		shotPivotCounter++;
		if(shotPivotCounter >= shotPivotList.Count)
		{
			shotPivotCounter = 0;
		}
		rofCounter = rateOfFire;
	}

	private void OnHit()
	{
		// At most one fire vanishes per call, at the highest step crossed. With HP 80, falling
		// from 53 to 45 passes 50 and removes Fire1, and lastThreshold becomes 45, so that step
		// cannot fire again.
		int actualHP = GetComponent<Enemy.Enemy>().HP;
		if(actualHP < damageThreshold*5 && lastThreshold > damageThreshold*5)
		{
			transform.Find("Wanyudo_Wheel/Fire1").GetComponent<Animator>().SetTrigger("Vanish");
			root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_FireVanish",this.gameObject);
			lastThreshold = actualHP;
		}
		else if(actualHP < damageThreshold*4 && lastThreshold > damageThreshold*4)
		{
			transform.Find("Wanyudo_Wheel/Fire3").GetComponent<Animator>().SetTrigger("Vanish");
			root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_FireVanish",this.gameObject);
			lastThreshold = actualHP;
		}
		else if(actualHP < damageThreshold*3 && lastThreshold > damageThreshold*3)
		{
			transform.Find("Wanyudo_Wheel/Fire4").GetComponent<Animator>().SetTrigger("Vanish");
			root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_FireVanish",this.gameObject);
			lastThreshold = actualHP;
		}
		else if(actualHP < damageThreshold*2 && lastThreshold > damageThreshold*2)
		{
			transform.Find("Wanyudo_Wheel/Fire5").GetComponent<Animator>().SetTrigger("Vanish");
			root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_FireVanish",this.gameObject);
			lastThreshold = actualHP;
		}
		else if(actualHP < damageThreshold && lastThreshold > damageThreshold)
		{
			transform.Find("Wanyudo_Wheel/Fire7").GetComponent<Animator>().SetTrigger("Vanish");
			root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_FireVanish",this.gameObject);
			lastThreshold = actualHP;
		}
	}

	private void setWheelRotation(float newRotation)
	{
		wheel.rotationSpeed = newRotation;
	}

	private void moveToPosition(Vector2 position, float time)
	{
		// Clears physics velocity so that only the Translate steps in Update move the boss.
		rigidBody.velocity = Vector2.zero;
		setWheelRotation(standardRotationSpeed);
		destination = position;
		// Constant velocity that covers the gap in the given time: from (0,0) to (4,2) in 1 s
		// gives (2,1) per second.
		currentVelocity = (position - (Vector2) transform.position)/time;
		moving = true;
		timeToReach = time;
		faceKnight(false);
	}

	private void faceKnight(bool shouldAnimate)
	{
		// The x scale becomes negative when the knight is to the right, positive when to the left,
		// and stays as is when level; Turn plays only if the scale flipped and shouldAnimate is
		// true.
		float actualFacing = transform.localScale.x;
		if(_knight.transform.position.x > transform.position.x)
		{
			Vector3 tempScale = transform.localScale;
			tempScale.x = -startingHorizontalScale;
			transform.localScale = tempScale;
		}
		else if(_knight.transform.position.x < transform.position.x)
		{
			Vector3 tempScale = transform.localScale;
			tempScale.x = startingHorizontalScale;
			transform.localScale = tempScale;
		}

		if(actualFacing != transform.localScale.x && shouldAnimate)
		{
			animator.SetTrigger("Turn");
		}
	}

	private void OnDeath()
	{
		// Ends the endless shake a red charge starts.
		_mainCamera.stopShake();

		shotPivotList[0].GetComponent<Animator>().SetTrigger("Vanish");
		shotPivotList[1].GetComponent<Animator>().SetTrigger("Vanish");
		shotPivotList[2].GetComponent<Animator>().SetTrigger("Vanish");
		shotPivotList[3].GetComponent<Animator>().SetTrigger("Vanish");

		root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Death",this.gameObject);

		activated = false;
		setWheelRotation(0);
		rigidBody.velocity = Vector2.zero;

		root.BroadcastMessage("OnBlink", new object[] {0f, 0.2f, 0.4f, 0.5f});
		// Slows game time to 30% for the death sequence.
		Time.timeScale = 0.3f;

		animator.SetTrigger("Death");

        root.BroadcastMessage("startCutscene", "Wanyudo02");

		Achievement.unlockAchievement(AchievementConstants.AC_NINJA_STAGE_PART_1);
		// The no-hit unlock needs IsHit still false and a difficulty above 0; IsHit is then
		// cleared.
		if(!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0)
		{
			Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_NINJA_STAGE_PART_1);
		}
		GameState.SetBool("IsHit", false);
	}
}
