/*
 * Runs the player character as one Unity component. Awake loads saved progress from GameState. The
 * knight then moves in at entrySpeed until it passes an entry stop point and drifts back. Once
 * OnStartGame sets start, each Update turns axis and button messages into velocity, shots, turns
 * and potion use. Input arrives as Unity messages, and an action the current weapon cannot take
 * yet is kept in a *Buffered flag that checkBuffered retries every frame. Changes to HP, WP,
 * money, combo and lives are broadcast through the object named "Root", and lasting values are
 * written back to GameState.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using MelteLor.FX;
using System;
using System.IO;
using System.Linq;

namespace GryphonKnight
{
	public class GryphonKnight : MonoBehaviour {
		public static readonly int STARTING_LIFES = 5;

		public bool turnSquareAnalogOn;
		public MainCameraBahavior mainCamera;
		
		/// <summary>
		/// Seconds of invulnerability after a hit. It is also the first value of
		/// invulnerabilityCounter.
		/// </summary>
		public float invulnerabilityTimePostHit = 1;
		public int extraLifes = 5;
		public int HP = 100;
		/// <summary>
		/// Awake turns these into hitRatio as 100 / hits + 1. For example, 8 gives 13 damage per
		/// hit, so HP 100 is at 9 after seven hits and below zero on the eighth. 6 gives 17 and 4
		/// gives 26.
		/// </summary>
		public int standardHitsEasy = 8;
		public int standardHitsMedium = 6;
		public int standardHitsHard = 4;
		public int WP = 100;
		/// <summary>
		/// recoverWP adds this many WP per second while WP is below its maximum.
		/// </summary>
		public int WPRecovery = 5;
		/// <summary>
		/// While WP is negative, the recovery rate is integer-divided by this, so 5 / 3 gives 1
		/// point per second.
		/// </summary>
		public int WPRecoveryDivisor = 3;

		/// <summary>
		/// OnKill compares the streak with these limits using a strict greater-than. With the
		/// defaults, a streak of 6 gives combo multiplier 1, 21 gives 2 and 51 gives 3.
		/// </summary>
		public int comboFirstThreshold = 5;
		public int comboSecondThreshold = 20;
		public int comboThirdThreshold = 50;
		/// <summary>
		/// Seconds allowed between non-friendly kills before computeCombo clears the streak.
		/// </summary>
		public float comboStreakTimeOut = 4;

		public float moveSpeed;
		/// <summary>
		/// Seconds the player must keep pushing against the top or bottom camera bound before
		/// OnChangeVerticalSpeed is broadcast.
		/// </summary>
		public float invertVerticalDelay;
		public int money;

		public GameObject chargeFX;
		public Color chargedBlinkColor;
		public float chargeBlinkInterval;
		public float chargeBlinkDuration;
		/// <summary>
		/// At this much chargingTime, the charge FX and loop sound start, and a release fires a
		/// partially charged shot.
		/// </summary>
		public float startChargeTime;
		/// <summary>
		/// At this much chargingTime, the glow starts, and a release fires a full charged shot.
		/// </summary>
		public float chargedTime;

		public float entrySpeed;
		/// <summary>
		/// Set as an offset from the camera's x. Start adds the camera x so Update can compare it
		/// with the world position.
		/// </summary>
		public float entryStopPosition;
		public Vector3 initialPoistion;
		public float timeToStopAfterEnter;
		/// <summary>
		/// Percent of money lost per death. Awake picks one of the three by difficulty.
		/// </summary>
		public int moneyDeathPenaltyMedium = 10;
		public int moneyDeathPenaltyHard = 20;
		public int moneyDeathPenaltyEasy;
		public float difficultyMoneyMultiplierEasy = 0.5f;
		public float difficultyMoneyMultiplierMedium = 1.0f;
		public float difficultyMoneyMultiplierHard = 2.0f;
		/// <summary>
		/// Set by difficulty in Awake. OnKill multiplies it with squireMultiplier to scale kill
		/// rewards.
		/// </summary>
		private float difficultyMoneyMultiplier = 1.0f;
		
		public Inventory weaponInventory;
		public Inventory consumablesInventory;
		public Inventory squireInventory;
		public Inventory artifactInventory;
		
		private bool goingRight = true;
		private bool revive = false;
		private bool noGulpSound = false;

		private GameObject root;
		private GameObject weaponPivot;
		/// <summary>
		/// Index into weaponInventory.existingItems for the live weapon. Index 0 is the weapon
		/// OnShootCrossbuster swaps in.
		/// </summary>
		private int currentWeaponIndex;
		private Weapon currentWeapon;
		private bool shootingWithCrossbuster;
		/// <summary>
		/// Weapon to return to after a crossbuster swap. It equals currentWeaponIndex when no swap
		/// is active.
		/// </summary>
		private int lastWeaponIndex;
		private int comboStreak = 0;
		/// <summary>
		/// Counts down from comboStreakTimeOut and is refilled on each non-friendly kill.
		/// </summary>
		private float comboStreakTimeCounter;
		private int comboMultiplier = 0;
		private int moneyDeathPenalty;
		private float squireMultiplier = 1.0f;
		private float moveX;
		private float moveY;
		private Vector2 currentVelocity;
		/// <summary>
		/// Movement, shots, turns and potions need both gates open. stopInput and resumeInput
		/// toggle input and broadcast to children. The equipment pair toggles inputByEquipment
		/// without broadcasting.
		/// </summary>
		private bool input = true;
		private bool inputByEquipment = true;
		/// <summary>
		/// Fractional WP gathered by recoverWP. One point moves into WP each time it passes 1.
		/// </summary>
		private float WPBuffer;
		private int maxWP;
		private int maxHP;
		/// <summary>
		/// Damage taken per hit, and HP gained per unit of healing.
		/// </summary>
		private int hitRatio;
		private Animator anim;
		private bool isTurning;
		private float changeVerticalTimer;
		/// <summary>
		/// -1 while held against the bottom bound, 1 against the top, 0 otherwise.
		/// changeVerticalTimer times how long it has been set.
		/// </summary>
		private int changingVerticalDirection;
		private bool isInvencible;
		private bool invencibleByPotion = false;
		/// <summary>
		/// Only counts down while isInvencible is set.
		/// </summary>
		private float invulnerabilityCounter;
		/// <summary>
		/// While positive, Update counts it down instead of applying the move axes.
		/// </summary>
		private float stunCounter;
		
		private bool start = false;
		/// <summary>
		/// These four flags mark actions that were refused because the weapon was busy.
		/// checkBuffered retries them every frame until they succeed.
		/// </summary>
		private bool turnBuffered;
		private bool changeWeaponBuffered;
		private bool chargedShotBuffered;
		private bool crossBusterShotBuffered;
		private bool followingCamera = false;
		private bool comboBlinkAnimationActivated = false;
		
		/// <summary>
		/// Acceleration along x during the entry phase, derived in Start.
		/// </summary>
		private float entryDeacceleration;
		private float chargingTime = 0;
		private bool charging;
		private bool fullyCharged;
		private GameObject chargeFXInstance;

		private bool hasKilled;
		private Squire squire;

		private bool godMode = false;

		/// <summary>
		/// Set only by saveDeath. Once set, TakeDamage ignores further hits.
		/// </summary>
		private bool dead = false;
		
		private CoopActivator _coopActivator;

		private static GryphonKnight _instance;
		
		public CoopAvatar CoopAvatar => _coopActivator.CoopAvatar;
		public bool CoopEnabled => _coopActivator.CoopEnabled;
		public static GryphonKnight instance { get { return _instance; } }
		public Weapon weaponInUse { get { return currentWeapon; } }
		public Squire currentSquire { get { return squire; } }
		/// <summary>
		/// Reports only the knight's own velocity, without the mainCamera.speedVector that Update
		/// adds while following the camera.
		/// </summary>
		public Vector2 velocity { get { return new Vector2(currentVelocity.x, currentVelocity.y ); } }
		public bool playerFacingRight { get { return goingRight; } }
		public bool crossbusterIsBeignShot { get { return shootingWithCrossbuster; } }
		public bool shotIsBeignCharged { get { return charging; } }
		public bool invulnerableByPotion { get { return invencibleByPotion; } }
		public int previousWeaponIndex { get { return lastWeaponIndex; } }
		public bool isInvulnerable { get { return isInvencible; } }
		public bool isBerserking { get { return currentWeapon.isBerserk; } }
		public bool hasDefeatedEnemy { get { return hasKilled; } }
		public bool inputEnabled { get { return input && inputByEquipment; } }
		public bool isChangingDirection { get { return isTurning; } }
		public bool shouldRevive { get { return revive; } set { revive = value; } }
		public int maximumHP { get { return maxHP; } }
		public int damageRatio { get { return hitRatio; } }
		public bool stunned { get { return stunCounter > 0; } }
		public bool FollowingCamera { get { return followingCamera; } }
		public bool Started { get { return start; } }

		/// <summary>
		/// Loads lives, money, HP and WP from GameState and records the loaded HP and WP as
		/// maximums. Raising those maximums later needs setMaxHP or setMaxWP. It must run before
		/// Start, which uses root.
		/// </summary>
		void Awake() {
			extraLifes = GameState.GetInt("ExtraLifes");
			money = GameState.GetInt("permanentMoney");
			HP = GameState.GetInt("startingHP");
			WP = GameState.GetInt("startingWP");

			// instantiateWeapon reads instance.playerFacingRight, so this must be assigned before
			// BCWeaponUpdate is called at the end of Awake.
			_instance = this;
			
			root = GameObject.Find("Root");
			InitCoopActivator();
			
			invulnerabilityCounter = invulnerabilityTimePostHit;
			anim = this.GetComponent<Animator>();
			maxWP = WP;
			maxHP = HP;
			comboStreakTimeCounter = comboStreakTimeOut;
			weaponPivot = transform.Find("WeaponPivot").gameObject;
			
			// Difficulty 0, 1 and 2 select the easy, medium and hard values. Any other value
			// leaves hitRatio and moneyDeathPenalty at 0 and the money multiplier at 1.0.
			switch(GameState.GetInt("CurrentDifficulty"))
			{
				case 0:
					hitRatio = 100 / standardHitsEasy + 1;
					moneyDeathPenalty = moneyDeathPenaltyEasy;
					difficultyMoneyMultiplier = difficultyMoneyMultiplierEasy;
					break;
				case 1:
					hitRatio = 100 / standardHitsMedium + 1;
					moneyDeathPenalty = moneyDeathPenaltyMedium;
					difficultyMoneyMultiplier = difficultyMoneyMultiplierMedium;
					break;
				case 2:
					hitRatio = 100 / standardHitsHard + 1;
					moneyDeathPenalty = moneyDeathPenaltyHard;
					difficultyMoneyMultiplier = difficultyMoneyMultiplierHard;
					break;
			}

			// The tutorial stage uses easy damage and penalty with the medium money multiplier,
			// whatever difficulty is saved.
			if (Application.loadedLevelName == "TutorialStage") {
				hitRatio = 100 / standardHitsEasy + 1;
				moneyDeathPenalty = moneyDeathPenaltyEasy;
				difficultyMoneyMultiplier = difficultyMoneyMultiplierMedium;
			}

			// Each inventory keeps its serialized list unless GameState holds an array under the
			// inventory's name.
			if( GameState.GetIntArray(weaponInventory.name) != null ) {
				weaponInventory.ownedItems = new List<int>( GameState.GetIntArray(weaponInventory.name) );
			}

			if( GameState.GetIntArray(consumablesInventory.name) != null ) {
				consumablesInventory.ownedItems = new List<int>( GameState.GetIntArray(consumablesInventory.name) );
			}

			if( GameState.GetIntArray(squireInventory.name) != null ) {
				squireInventory.ownedItems = new List<int>( GameState.GetIntArray(squireInventory.name) );
			}

			if( GameState.GetIntArray(artifactInventory.name) != null ) {
				artifactInventory.ownedItems = new List<int>( GameState.GetIntArray(artifactInventory.name) );

				// Each owned artifact is spawned as a child on the knight's layer. It gets its
				// saved level from the key made of the inventory name, the item index and "level".
				foreach( int itemIndex in artifactInventory.ownedItems ) {
					GameObject instance = (GameObject)Instantiate(artifactInventory.existingItems[ itemIndex ].gameObject, transform.position, transform.rotation);
					instance.SendMessage("setItemLevel", GameState.GetInt(artifactInventory.name + itemIndex + "level"), SendMessageOptions.DontRequireReceiver);
					instance.gameObject.layer = this.gameObject.layer;
					instance.transform.parent = transform;
				}
			}
			
			// With no weapon yet, both indices are 0, so BCWeaponUpdate's first condition
			// short-circuits before reading currentWeapon. The equipped weapon is then created.
			BCWeaponUpdate(null);
			BCSquireUpdate(null);
		}
		
		void Start () {
			entryStopPosition += mainCamera.transform.position.x;	
			transform.position = mainCamera.transform.position + initialPoistion;
			root.SendMessage ("unsetFocus", SendMessageOptions.DontRequireReceiver);
			
			currentVelocity = new Vector2 (entrySpeed,0);
			// For example, entrySpeed 10 and timeToStopAfterEnter 2 give -10 per second. That
			// brings the velocity to 0 one second after passing the stop point, then makes it
			// negative so the knight drifts back.
			entryDeacceleration = -entrySpeed / timeToStopAfterEnter * 2;
			root.BroadcastMessage ("setComboGUIMultiplier", squireMultiplier, SendMessageOptions.DontRequireReceiver);

		}

		void OnDestroy()
		{
			// Clears the static so instance does not return a destroyed knight.
			_instance = null;
			_coopActivator.DestroyCoopSquire();
		}
		
		private void InitCoopActivator()
		{
			GameObject inputRoot = GameObject.FindGameObjectWithTag("InputRoot");
			_coopActivator = inputRoot.GetComponent<CoopActivator>();
		}
		
		void Update () {
			
			// Movement uses last frame's velocity. While following the camera, the camera's speed
			// is added, so with no input the knight keeps its place on screen.
			Vector2 movement = currentVelocity;
			if( followingCamera ) {
				movement += mainCamera.speedVector;
			}
			transform.Translate ( 
						movement * Time.deltaTime );
			
			if (start) {
				recoverWP ();
				checkBuffered ();
				computeCombo();
				checkVerticalMovement(); 
				
				if( HP > 0 && followingCamera ) {
					animateMovement();					
					checkBounds();
				}
							
				if( charging ) {
					charge();
				}
				
				// With both gates open there are three cases: apply the axes when not stunned and
				// an axis is nonzero; count down a stun; otherwise stop. With a gate closed,
				// velocity is left alone, so a value from setVelocity persists.
				if (stunCounter <= 0 && input && inputByEquipment && (moveX != 0 || moveY != 0)) {
					setMoveAxis( moveX, moveY );
				
				} else if (stunCounter > 0 && input && inputByEquipment) {
					stunCounter -= Time.deltaTime;
				
				} else if (input && inputByEquipment) {
					currentVelocity = Vector2.zero;
				} 
				
				// When the time runs out, the potion flag is cleared along with the
				// invulnerability.
				if (isInvencible) {
					invulnerabilityCounter -= Time.deltaTime;
					if (invulnerabilityCounter <= 0) {
						isInvencible = false;
						invencibleByPotion = false;
					}
				}		
				
			} else {
				
				// Entry phase before OnStartGame. Past the stop point the knight decelerates. Once
				// it is back behind that point with negative velocity, it stops, follows the
				// camera and broadcasts ready. With coop enabled it also spawns the coop squire
				// and rebroadcasts BCSquireUpdate so the squire is taken from the avatar.
				if (transform.position.x >= entryStopPosition) {
					anim.SetBool("GoBack",true);
					currentVelocity += new Vector2(entryDeacceleration * Time.deltaTime,0);
				} else {
					if (currentVelocity.x < 0) {
						anim.SetBool("GoBack",false);
						currentVelocity = Vector2.zero;
						followingCamera = true;
						root.BroadcastMessage ("OnBCPlayerReady");
						
						if (_coopActivator.CoopEnabled)
						{
							_coopActivator.CreateCoopSquire(transform);
							root.BroadcastMessage("BCSquireUpdate", gameObject);
						}
					}
				}			
			}
			
		}
		
		/// <summary>
		/// Message handler, and also the retry target of checkBuffered. It first drops any charge
		/// so the charge does not carry over. It then replaces the weapon with the one equipped in
		/// GameState. If the current weapon cannot shoot, it sets changeWeaponBuffered and asks the
		/// weapon to bufferStop instead.
		/// </summary>
		private void BCWeaponUpdate( GameObject weapon ) {
			TurnChargeFXOff();
			changeWeaponBuffered = false;
			// If a crossbuster swap is active and the weapon can shoot, the saved index is
			// restored before the swap.
			if( lastWeaponIndex != currentWeaponIndex && currentWeapon.canShoot ) {
				currentWeaponIndex = lastWeaponIndex;
			}
			if( currentWeapon == null || currentWeapon.canShoot ) {
				if ( currentWeapon != null ) {
					Destroy( currentWeapon.gameObject );
				}

				currentWeaponIndex = GameState.GetInt("equiped"+ weaponInventory.name );
				lastWeaponIndex = currentWeaponIndex;
				instantiateWeapon();
			} else {
				changeWeaponBuffered = true;
				currentWeapon.bufferStop();
			}
		}		
		
		/// <summary>
		/// Carries the power of the previous squire over to the new one. A power of -1 means there
		/// was no previous squire.
		/// </summary>
		private void BCSquireUpdate( GameObject newSquire ) {
			int power = -1;
			if( squire != null ) {
				power = squire.power;
				// A coop squire is kept because it comes from the CoopAvatar. Only a non-coop
				// squire gets OnUnequip and is destroyed.
				if (!squire.IsCoopSquire)
				{
					squire.SendMessage("OnUnequip", SendMessageOptions.DontRequireReceiver);
					Destroy(squire.gameObject);
				}
			}
			
			if (_coopActivator.CoopEnabled)
			{
				// In coop mode the squire is the avatar's Squire component. Without an avatar the
				// method returns before assigning squire.
				if (CoopAvatar == null)
					return;
				
				squire = CoopAvatar.GetComponent<Squire>();
				
				if( power > -1 ) {
					squire.setPower( power );
				}
			}
			else
			{
				// Without an equipped-squire key in GameState, squire stays null. Code using
				// squire checks for null.
				if( GameState.HasKey( "equiped"+ squireInventory.name ) ) {
					int squireIndex = GameState.GetInt("equiped"+ squireInventory.name );
					
					GameObject squireObject = (GameObject)Instantiate( squireInventory.existingItems[ squireIndex ].gameObject, transform.position, transform.rotation );
					squireObject.transform.localScale = transform.localScale;
					squireObject.gameObject.layer = this.gameObject.layer;
					squireObject.transform.parent = transform;
					
					squire = squireObject.GetComponent<Squire>();
					
					if( power > -1 ) {
						squire.setPower( power );
					}
					
					squire.SendMessage("startSquire", SendMessageOptions.DontRequireReceiver);
					
					Achievement.addToCollection(AchievementConstants.ST_BUY_EQUIP_ALL_SQUIRES, squireInventory.name + squireIndex);
				} else {
					squire = null;
				}
			}
		}
		
		private void animateMovement() {			
			// The 0.01 dead zone keeps tiny velocities from toggling the animator. GoBack is set
			// while moving against the facing direction.
			if(  currentVelocity.x < -0.01f && goingRight 
				|| currentVelocity.x > 0.01f && !goingRight )  {
				anim.SetBool("GoBack", true);
			} else {
				anim.SetBool("GoBack", false);
			}

			if( currentVelocity.y > 0.01f ) {
				anim.SetBool("GoUp", true);
				anim.SetBool("GoDown", false);
			} else if( currentVelocity.y < -0.01f ) {
				anim.SetBool("GoDown", true);
				anim.SetBool("GoUp", false);
			}else {
				anim.SetBool("GoUp", false);
				anim.SetBool("GoDown", false);
			}
		}
		
		/// <summary>
		/// Once the push into a bound has lasted invertVerticalDelay and the stick still points
		/// that way, the change is broadcast and cleared. The timer runs whenever a direction is
		/// set, even with the stick released, because only checkBounds resets it.
		/// </summary>
		private void checkVerticalMovement() {
			if( changingVerticalDirection != 0 && changeVerticalTimer >= invertVerticalDelay ) {
				if( (moveY > 0 && changingVerticalDirection == 1) 
					|| (moveY < 0 && changingVerticalDirection == -1)
					) {
					root.BroadcastMessage("OnChangeVerticalSpeed", changingVerticalDirection, SendMessageOptions.DontRequireReceiver );
					changeVerticalTimer = 0;
					changingVerticalDirection = 0;
				}
			}
			
			if( changingVerticalDirection != 0 ) {
				changeVerticalTimer += Time.deltaTime;
			}
		}
		
		/// <summary>
		/// Clamps the knight to the camera bounds and zeroes velocity on each clamped axis. Pushing
		/// into the top or bottom bound arms changingVerticalDirection. Pressing toward the other
		/// side while not at that bound disarms it.
		/// </summary>
		private void checkBounds() {
			if( mainCamera == null ) {
				return;
			}
			
			if( transform.position.y < mainCamera.bottomBound ) {
				transform.position = new Vector2( transform.position.x, mainCamera.bottomBound );
				if (input && inputByEquipment && moveY != 0) {
					anim.SetBool ("GoDown", false);
					changingVerticalDirection = -1;
				}
				currentVelocity = new Vector2( currentVelocity.x, 0 );
			} else if( moveY < 0 && changingVerticalDirection != -1) {
				changingVerticalDirection = 0;
				changeVerticalTimer = 0;
			}
			
			if( transform.position.y > mainCamera.topBound ) {
				transform.position = new Vector2( transform.position.x, mainCamera.topBound );
				if (input && inputByEquipment && moveY != 0) {
					anim.SetBool ("GoUp", false);
					changingVerticalDirection = 1;
				}
				currentVelocity = new Vector2( currentVelocity.x, 0 );
			}  else if( moveY > 0 && changingVerticalDirection != 1 ) {
				changingVerticalDirection = 0;
				changeVerticalTimer = 0;
			}
			
			if( transform.position.x < mainCamera.leftBound ) {
				transform.position = new Vector2( mainCamera.leftBound, transform.position.y );
				if (input && inputByEquipment) {
					anim.SetBool ("GoBack", false);
				}
				currentVelocity = new Vector2( 0,  currentVelocity.y );
			}
			
			if( transform.position.x > mainCamera.rightBound ) {
				transform.position = new Vector2( mainCamera.rightBound, transform.position.y );
				if (input && inputByEquipment) {
					anim.SetBool ("GoBack", false);
				}
				currentVelocity = new Vector2( 0, currentVelocity.y);
			}
			
			
		}
		
		/// <summary>
		/// Does nothing while the streak is 0.
		/// </summary>
		private void computeCombo() {
			if( comboStreak > 0 ) {
				// The ratio is exactly 1 only on the first frame after OnKill refills the counter,
				// before it is decremented. So the reset message fires once per refill, and only
				// if the half-time blink had started.
				if( comboStreakTimeCounter / comboStreakTimeOut == 1 && comboBlinkAnimationActivated ) {
					root.BroadcastMessage("BCComboStreakTimeReset");
					comboBlinkAnimationActivated = false;
				}

				comboStreakTimeCounter -= Time.deltaTime;
				if( comboStreakTimeCounter <= 0 ) {
					comboStreak = 0;
					root.BroadcastMessage("BCComboStreakTimeOver");
					comboBlinkAnimationActivated = false;
					Achievement.setStat(AchievementConstants.ST_COMBO, comboStreak);
					return;
				} else if( comboStreakTimeCounter / comboStreakTimeOut <= 0.5f ) {
					root.BroadcastMessage("BCComboStreakTimeHalf");
					comboBlinkAnimationActivated = true;
				}
			}
		}
		
		/// <summary>
		/// Example: WPRecovery 5 at 0.02 s per frame adds 0.1 per frame. The buffer passes 1 after
		/// about 11 frames, so WP rises by 1 and the buffer keeps the remainder. At most one point
		/// is added per frame.
		/// </summary>
		private void recoverWP () {
			int recoveryFactor = WPRecovery;
			if( WP < 0 ) {
				recoveryFactor = recoveryFactor / WPRecoveryDivisor;
			}
			if( WP < maxWP ) {
				WPBuffer += Time.deltaTime * recoveryFactor;
				if( WPBuffer > 1 ) {
					WP ++;
					WPBuffer --;
					root.BroadcastMessage( "BCWPUpdate", WP );
					return;
				}
			} else {
				// At full WP the buffer is dropped so no fraction is banked.
				WPBuffer = 0;
			}
		}
		
		/// <summary>
		/// Retries buffered actions in a fixed order: turn, weapon change, charged shot,
		/// crossbuster.
		/// </summary>
		private void checkBuffered() {			
			if( turnBuffered ) {
				OnTurn();
			}
			
			if( changeWeaponBuffered ) {
				BCWeaponUpdate( null );
			}
			
			// TurnChargeFXOff cleared charging, so it is set again here or OnShootReleased would
			// skip its body.
			if( chargedShotBuffered ) {
				charging = true;
				OnShootReleased();
			}
			
			if( crossBusterShotBuffered ) {
				OnShootCrossbuster();
			}
		}
		
		/// <summary>
		/// Completes the turn started by turnKnight: it flips the whole knight's x scale, notifies
		/// root, and re-enables shooting. This pairs with the OnShootStatusChange false sent in
		/// turnKnight.
		/// </summary>
		private void OnReturnToIdle () {
			if(isTurning) {
				Vector3 scale = transform.localScale;
				scale[0] = -scale[0];
				transform.localScale = scale;
				isTurning = false;
				root.BroadcastMessage ("OnBCPlayerTurn", SendMessageOptions.DontRequireReceiver);
				BroadcastMessage("OnShootStatusChange", true, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void OnReviveAnimationEnd () {
			GetComponentInChildren<Weapon>().revive();
		}

		public void stun(float stunDuration) {
			// Stops the knight at once. Update then counts the stun down instead of reading the
			// axes.
			currentVelocity = Vector2.zero;
			stunCounter = stunDuration;
		}

		public void stopInput() {
			input = false;
			gameObject.BroadcastMessage("knightStop", SendMessageOptions.DontRequireReceiver);
		}
		
		public void stopInputbyEquipment() {
			inputByEquipment = false;
		}
		
		public void resumeInput() {
			input = true;
			gameObject.BroadcastMessage("knightResume", SendMessageOptions.DontRequireReceiver);
		}
		
		public void resumeInputbyEquipment() {
			inputByEquipment = true;
		}

		public void followCamera() {
			followingCamera = true;
		}

		public void stopFollowingCamera() {
			followingCamera = false;
		}

		public void OnTurnRight() {
			if( !playerFacingRight ) {
				OnTurn();
			}
		}
		
		public void OnTurnLeft() {
			if( playerFacingRight ) {
				OnTurn();
			}
		}
		
		public void OnTurn() {
			if (!input || !inputByEquipment) {
				return;
			}
			
			turnKnight();
		}
		
		/// <summary>
		/// Unlike OnTurn, this public method does not check the input gates. goingRight flips at
		/// once and the camera is told, but the visual flip waits for OnReturnToIdle.
		/// </summary>
		public void turnKnight() {
			turnBuffered = false;
			anim.SetBool("GoBack", false);
			if (!isTurning
				&& currentWeapon.canShoot) {
				currentWeapon.turn();
				anim.SetTrigger("Turn");
				isTurning = true;
				goingRight = !goingRight;
				
				mainCamera.checkTurn();
				// GoBack is set again if the stick now points away from the new facing.
				if(( goingRight && moveX < 0 ) || ( !goingRight && moveX > 0 )) {
					anim.SetBool("GoBack", true);
				}
				
				BroadcastMessage("OnShootStatusChange", false );
			} else if (!isTurning) {
				turnBuffered = true;
				currentWeapon.bufferStop();
			}
		}
		
		private void OnShoot() {
			if (!input || !inputByEquipment || currentWeapon.isBerserk || stunCounter > 0) {
				return;
			}
			
			// After a crossbuster swap, the next normal shot restores the saved weapon. The swap
			// is kept while the crossbuster is still active and WP is negative; in that case the
			// can't-use sound below plays.
			if( lastWeaponIndex != currentWeaponIndex && !isTurning ) {
				if(!shootingWithCrossbuster || WP >= 0 ) {
					Destroy( currentWeapon.gameObject );
					currentWeaponIndex = lastWeaponIndex;
					instantiateWeapon();
				}
			}
						

			if( lastWeaponIndex != currentWeaponIndex && WP < 0 ) {
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Potion_CantUse", gameObject);
			}

			// Charging starts on every press, even if the shot below fails. The release decides
			// what is fired.
			if( currentWeapon.hasCharge ) {
				charging = true;
				chargingTime = 0;
			}
			
			if  (!isTurning && stunCounter <= 0 ) {
				// WP can go negative. For example, WP 3 with WPConsume 10 fires and leaves -7.
				// Further shots of that weapon must then wait for recovery above 0, at the reduced
				// rate.
				if( WP > 0 || currentWeapon.WPConsume == 0 ) {
					bool shootSucessful = currentWeapon.Shoot();
					if( shootSucessful ) {
						WP -= currentWeapon.WPConsume;
						root.BroadcastMessage("BCWPUpdate", WP);
						
						currentWeapon.SendMessage("lanceStart", SendMessageOptions.DontRequireReceiver);
					}
				} else {
					root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Potion_CantUse", gameObject);
				}
			}
		}
		
		/// <summary>
		/// Example with startChargeTime 0.5 and chargedTime 1.5: a release at 0.3 fires nothing and
		/// clears the buffer, at 0.8 it fires a partial shot, and at 1.6 a full one. If the shot
		/// fails or input is closed, the buffer stays set and checkBuffered calls again each frame.
		/// </summary>
		private void OnShootReleased() {
			if (charging) {
				TurnChargeFXOff();
				
				chargedShotBuffered = true;
				if (!input || !inputByEquipment) {
					return;
				}
				bool shootSucessful = true;
				if (chargingTime >= chargedTime) {
					shootSucessful = currentWeapon.ShootCharged();
					
				} else if (chargingTime >= startChargeTime) {
					shootSucessful = currentWeapon.ShootPartiallyCharged();
				}
				
				if (shootSucessful) {
					chargedShotBuffered = false;
				}
			}
		}

		/// <summary>
		/// Does nothing unless charging. chargingTime is not reset here, so a buffered release
		/// still sees the time that was reached. The renderer set excludes objects named "Aura", as
		/// in charge.
		/// </summary>
		private void TurnChargeFXOff() {
			if (charging) {
				charging = false;
				fullyCharged = false;
				Destroy (chargeFXInstance);
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().stopSFX("Charging_Loop");
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().stopSFX("Charged_Loop");
				List<Renderer> originalColors = new List<Renderer>(GetComponentsInChildren<Renderer>());
				originalColors.RemoveAll(x => x.gameObject.name == "Aura");
				TimedGlow.instance.killRepeatGlow( originalColors  );
			}
		}

		/// <summary>
		/// Blocked while charging. If the weapon cannot shoot and the crossbuster is not already
		/// active, the shot is buffered.
		/// </summary>
		private void OnShootCrossbuster() {
			if (!input || !inputByEquipment || charging || stunCounter > 0) {
				return;
			}

			if( currentWeapon.canShoot ) {
				if (chargeFXInstance != null) {
					Destroy (chargeFXInstance);
					chargingTime = 0;
				}
				
				// Only the first crossbuster shot records the current weapon in lastWeaponIndex
				// and swaps in index 0. Repeated shots keep the saved index.
				if( !shootingWithCrossbuster ) {
					if( currentWeaponIndex != 0 ) {
						lastWeaponIndex = currentWeaponIndex;
						Destroy( currentWeapon.gameObject );
						currentWeaponIndex = 0;
						instantiateWeapon();
					}
				}
				shootingWithCrossbuster = true;
				crossBusterShotBuffered = false;
				currentWeapon.Shoot();
			} else if( !shootingWithCrossbuster ) {
				crossBusterShotBuffered = true;
			}
		}
		
		private void OnShootCrossbusterReleased() {
			shootingWithCrossbuster = false;
		}
		
		/// <summary>
		/// Time only builds up while the weapon can shoot.
		/// </summary>
		private void charge() {
			if( currentWeapon.canShoot ) {
				chargingTime += Time.deltaTime;
			}
			
			// The FX is spawned once, one unit closer to the camera on z, and parented so it
			// follows the knight.
			if( chargingTime >= startChargeTime && chargeFXInstance == null ) {
				chargeFXInstance = (GameObject)Instantiate( chargeFX, transform.position - new Vector3( 0, 0, 1 ), transform.rotation );
				chargeFXInstance.transform.localScale = transform.localScale;
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Charging_Loop", gameObject);
				chargeFXInstance.transform.parent = transform;
			}

			if (chargingTime >= chargedTime && chargeFXInstance != null) {
				// fullyCharged makes the glow and the sound change happen once. The animator flag
				// is set every frame.
				if (!fullyCharged) {
					List<Renderer> originalColors = new List<Renderer>(GetComponentsInChildren<Renderer>());
					originalColors.RemoveAll(x => x.gameObject.name == "Aura");
					TimedGlow.instance.repeatGlow( originalColors, chargedBlinkColor, chargeBlinkDuration, chargeBlinkInterval );
					fullyCharged = true;
					root.transform.Find("GlobalSFX").GetComponent<SFXManager>().stopSFX("Charging_Loop");
					root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Charged_Loop", gameObject);
				}

				chargeFXInstance.GetComponent<Animator>().SetBool("Charged",true);
			}
			
		}
		
		/// <summary>
		/// Axis values are only stored here. Update applies them through setMoveAxis.
		/// </summary>
		private void OnHorizontalAxisChange(float newHorizontalAxisValue) {
			moveX = newHorizontalAxisValue;
		}
		private void OnVerticalAxisChange(float newVerticalAxisValue) {
			moveY = newVerticalAxisValue;
		}
		
		/// <summary>
		/// Does nothing without an equipped consumable.
		/// </summary>
		private void OnUse() {
			if (!input || !inputByEquipment || currentWeapon.isBerserk) {
				return;
			}
			if( GameState.HasKey( "equiped"+ consumablesInventory.name ) ) {
				int consumableIndex = GameState.GetInt("equiped"+ consumablesInventory.name );
				int consumableQuantity = GameState.GetInt(consumablesInventory.name + consumableIndex + "quantity");
				
				if( consumableQuantity > 0 ) {
					Achievement.addToCollection(AchievementConstants.ST_BUY_USE_ALL_POTIONS, consumablesInventory.name + consumableIndex);
					// The quantity is decremented before the potion is spawned. If
					// potionWasntEffective runs while useItem is handled, it adds the quantity
					// back and sets noGulpSound, so the can't-use sound plays below instead of the
					// gulp.
					GameState.SetInt( consumablesInventory.name + consumableIndex + "quantity", consumableQuantity-1 );
					GameObject itemInstance = spawnAndUsePotion( consumableIndex );
					root.BroadcastMessage( "BCConsumableUpdate", itemInstance, SendMessageOptions.DontRequireReceiver);
					if (noGulpSound == false) {
						root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Potion_Gulp", gameObject);
						// PotionsUsed holds entries of the form "ConsumableFound<index>:<count>".
						// The colon in the prefix keeps index 1 from matching
						// "ConsumableFound12:". A match such as "ConsumableFound2:4" becomes ":5"
						// and the method returns. Otherwise a new entry with count 1 is appended.
						string[] potionsArray = GameState.GetStringArray("PotionsUsed");
						for (int i = 0; i < potionsArray.Length; i++)
						{
							if (potionsArray[i].StartsWith("ConsumableFound" + consumableIndex + ":"))
							{
								int newPotions = int.Parse(potionsArray[i].Split(':')[1]) + 1;
								potionsArray[i] = potionsArray[i].Split(':')[0] + ":" + newPotions;
								GameState.SetStringArray("PotionsUsed", potionsArray);
								return;
							}
						}

						List<string> list = new List<string>(GameState.GetStringArray("PotionsUsed"));
						list.Add("ConsumableFound" + consumableIndex + ":1");
						GameState.SetStringArray("PotionsUsed", list.ToArray());
					} else {
						root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Potion_CantUse", gameObject);
						noGulpSound = false;
					}
				} else {
					root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Potion_CantUse", gameObject);
				}
			}
		}
		
		public void setCurrentWeapon( Weapon weapon ) {
			currentWeapon = weapon;
		}
		
		public void potionWasntEffective(int itemIndex) {
			int consumableQuantity = GameState.GetInt( consumablesInventory.name + itemIndex + "quantity");
			GameState.SetInt( consumablesInventory.name + itemIndex + "quantity", consumableQuantity+1 );
			noGulpSound = true;
		}
		
		/// <summary>
		/// Spawns a new copy as a child on the knight's layer. The index is set after useItem has
		/// been sent.
		/// </summary>
		public GameObject spawnAndUsePotion( int itemIndex ) {
			GameObject freshItem = (GameObject)Instantiate( consumablesInventory.existingItems[ itemIndex ].gameObject );
			freshItem.gameObject.layer = this.gameObject.layer;
			freshItem.transform.parent = this.gameObject.transform;
			freshItem.SendMessage( "useItem" );
			freshItem.GetComponent<Item>().index = itemIndex;
			return freshItem;
		}
		
		public void setVelocity(Vector2 velocity) {
			this.currentVelocity = velocity;
		}
		
		public void resetMoveAxis() {
			moveX = 0;
			moveY = 0;
			currentVelocity = Vector2.zero;
		}
		
		/// <summary>
		/// Update calls this only with a nonzero axis. The square mode gives full speed on the
		/// larger axis whatever the tilt. For example, (0.5, 0) gives length 0.5 and ratio 2 ×
		/// moveSpeed, so velocity is (moveSpeed, 0), while (1, 1) gives (moveSpeed, moveSpeed).
		/// </summary>
		public void setMoveAxis( float x, float y ) {
			moveX = x;
			moveY = y;
			
			if (!turnSquareAnalogOn) {
				float length = Mathf.Max( Mathf.Abs( moveX ), Mathf.Abs( moveY ) );
				float speedRatio = moveSpeed/length;
				currentVelocity = new Vector2 ( speedRatio * moveX, speedRatio * moveY ); 
			} else {
				// Keeps only the stick's direction and moves at moveSpeed, rounded to two
				// decimals. For example, (1, 1) with moveSpeed 4 gives (2.83, 2.83). A negative
				// moveSpeed from invertSpeed reverses both axes.
				float angle = Mathf.Atan2(moveY, moveX);
				currentVelocity = new Vector2((float)Math.Round(Mathf.Cos(angle) * moveSpeed,2), (float)Math.Round(Mathf.Sin(angle) * moveSpeed,2));
			}
		}
		
		/// <summary>
		/// Callers destroy the previous weapon first.
		/// </summary>
		private void instantiateWeapon() {
			int weaponFacing = (instance.playerFacingRight) ? 1 : -1;
			Vector3 scaleVector = new Vector3( transform.localScale.x*weaponFacing, transform.localScale.y, transform.localScale.z );
			currentWeapon = ((GameObject)Instantiate( weaponInventory.existingItems[ currentWeaponIndex ].gameObject, weaponPivot.transform.position, weaponPivot.transform.rotation )).GetComponent<Weapon>();
			
			// This colors the weapon child sprites.
			Color wingColor = transform.Find("GryphonWing").GetComponent<SpriteRenderer>().color;
			currentWeapon.gameObject.GetComponent<SpriteRenderer>().color = wingColor;
			foreach (SpriteRenderer childSprite in currentWeapon.GetComponentsInChildren<SpriteRenderer>())
			{
				childSprite.color = wingColor;
			}

			currentWeapon.transform.localScale = scaleVector;
			currentWeapon.gameObject.layer = this.gameObject.layer;
			
			currentWeapon.SendMessage( "setItemLevel", GameState.GetInt(weaponInventory.name + currentWeaponIndex + "level") , SendMessageOptions.DontRequireReceiver);
			
			currentWeapon.transform.parent = weaponPivot.transform;
			
			if( !goingRight ) {
				Vector3 weaponScale = currentWeapon.transform.localScale;
				weaponScale.x = -weaponScale.x;
				currentWeapon.transform.localScale = weaponScale;
			}
			
			// Every newly created weapon clears the crossbuster flag. OnShootCrossbuster sets it
			// again after swapping.
			shootingWithCrossbuster = false;
		}
		
		/// <summary>
		/// Collectables are picked up. Only tags that TagManager marks as enemy or hazard go on.
		/// BCKnightHit is broadcast even while invulnerable.
		/// </summary>
		public void hurtBoxEnter( Collider2D other ) {
			if (other == null) {
				return;
			}
			
			if( other.tag == "Collectable" ) {
				pickCollectable(other);
				return;
			} else if (!TagManager.IsEnemyOrHazard(other.tag) ) {
				return;
			}
			
			root.BroadcastMessage( "BCKnightHit", SendMessageOptions.DontRequireReceiver );
			if (!isInvencible) {
				TakeDamage();
			}
		}
		
		private void OnTriggerEnter2D(Collider2D other) {
			if (other != null && other.tag == "Collectable") {
				pickCollectable(other);
			}
		}
		
		public void pickCollectable(Collider2D other) {
			other.SendMessage("pick", SendMessageOptions.DontRequireReceiver);
			
			// A PowerUp feeds the squire. With the squire at its top level (level equals the count
			// of powerLevels), it becomes a friendly OnKill worth 1 money. Without a squire, its
			// power is added straight to money.
			if( squire != null && other.GetComponent<PowerUp>() != null  ) {
				if( squire.level == squire.powerLevels.Count ) {
					OnKill( new object[]{ other.transform.position, 1, true, true } );
				} else {
					squire.powerUp( other.GetComponent<PowerUp>().power, false );
				}
			} else if( other.GetComponent<PowerUp>() != null ) {
				money += other.GetComponent<PowerUp>().power;
				root.BroadcastMessage( "BCMoneyUpdate", money );
			}
			
			// A HealthUp picked at full HP also becomes a friendly OnKill worth 1 money.
			if( other.GetComponent<HealthUp>() != null && HP >= maxHP ) {
				OnKill( new object[]{ other.transform.position, 1, true, true } );
			}
		}
		
		/// <summary>
		/// Runs on every frame of contact. When vulnerable, BCKnightHit goes to root and damage
		/// follows. When invulnerable, only the squire gets the message. The post-hit window stops
		/// repeated damage.
		/// </summary>
		public void hurtBoxStay( Collider2D other ) {
			if( other.tag == "Hazard" || other.tag == "HazardProjectile" || other.tag == "Enemy" ) {
				if (!isInvencible) {
					root.BroadcastMessage( "BCKnightHit", SendMessageOptions.DontRequireReceiver );
				} else if( squire != null ) {
					squire.SendMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);
				}
			}
			if( other.tag == "Hazard" || other.tag == "HazardProjectile" || other.tag == "Enemy" ) {
				if (!isInvencible) {
					TakeDamage();
				}
			}
		}

		private void OnCameraChangeVelocity( Vector2 velocity) {
			
		}
		
		private void OnWeaponAwarded(int itemAwarded) {

			if(!weaponInventory.ownedItems.Contains(itemAwarded)) {
				weaponInventory.ownedItems.Add( itemAwarded );
				GameState.SetIntArray(weaponInventory.name, weaponInventory.ownedItems.ToArray() );
				HashSet<string> compendium = new HashSet<string>(GameState.GetStringArray("Compendium"));

				compendium.Add("WeaponFound" + itemAwarded);
				GameState.SetStringArray("Compendium",new List<string>(compendium).ToArray());
			}
		}
		
		private void OnArtifactAwarded( int itemAwarded ) {

			if(!artifactInventory.ownedItems.Contains(itemAwarded)) {
				
				artifactInventory.ownedItems.Add( itemAwarded );
				GameObject instance = (GameObject)Instantiate(artifactInventory.existingItems[ itemAwarded ].gameObject, transform.position, transform.rotation);
				instance.gameObject.layer = this.gameObject.layer;
				instance.transform.parent = transform;
				
				GameState.SetIntArray(artifactInventory.name, artifactInventory.ownedItems.ToArray() );
				HashSet<string> compendium = new HashSet<string>(GameState.GetStringArray("Compendium"));
				
				compendium.Add("ArtifactFound" + itemAwarded);
				GameState.SetStringArray("Compendium",new List<string>(compendium).ToArray());
			}
		}

		public void TakeDamageIfNotInvencible() {
			if (!isInvencible) {
				TakeDamage();
			}
		}
		
		/// <summary>
		/// With godMode on, HP is kept but the combo reset, squire power loss and broadcasts still
		/// happen. A coop squire does not lose power.
		/// </summary>
		public void TakeDamage() {
			if (dead) {
				return;
			}

			if (godMode == false) {
				HP -= hitRatio;
			}
			comboStreak = 0;

			if( squire != null ) {
				if (!squire.IsCoopSquire)
					squire.losePower();
			}
			root.BroadcastMessage("BCComboStreakUpdate", comboStreak);
			root.BroadcastMessage("BCHPUpdate", HP);
			root.BroadcastMessage("BCKnightTookDamage");
			GameState.SetBool("IsHit", true);
			// At 0 or below the knight dies. Otherwise the hit feedback plays and the post-hit
			// invulnerability starts.
			if ( HP <= 0 ) {
				Death();
			} else {
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GryphonKnight_Hit", gameObject);
				root.BroadcastMessage("OnBlinkColor", new object[]{ 0.05f, 0.02f, 0.02f, 0.2f, new Color( 1, 0, 0, 0) } );
				mainCamera.shake( 0.2f, Players.Oliver );
				anim.SetTrigger("Hit");
				
				activateInvulnerability();
				invulnerabilityBlink();
			}
		}
		
		public void invertSpeed() {
			moveSpeed = -moveSpeed;
		}
		
		/// <summary>
		/// Keeps the sign of moveSpeed. For example, -4 with newSpeed 6 gives -6.
		/// </summary>
		public void changeSpeed( float newSpeed ) {
			if (moveSpeed != 0) {
				moveSpeed = newSpeed * (Mathf.Abs(moveSpeed) / moveSpeed);
			} else {
				moveSpeed = newSpeed;
			}
		}
		
		
		public void invulnerabilityBlink() {
			anim.SetTrigger("Invulnerable");

			currentWeapon.invulnerabilityPostHit();
			
		}
		
		public void activateInvulnerability() {
			isInvencible = true;
			// A potion window is not shortened by a hit.
			if (!invencibleByPotion) {
				invulnerabilityCounter = invulnerabilityTimePostHit;
			}
		}
		
		public void activateInvulnerability( float invulnerableTime ) {
			isInvencible = true;
			if (!invencibleByPotion) {
				invulnerabilityCounter = invulnerableTime;
			}
		}
		
		/// <summary>
		/// The only overload that sets or clears the potion flag. Passing false replaces a potion
		/// window with an ordinary one.
		/// </summary>
		public void activateInvulnerability( float invulnerableTime, bool byPotion ) {
			isInvencible = true;
			invencibleByPotion = byPotion;
			invulnerabilityCounter = invulnerableTime;
		}
		
		/// <summary>
		/// Hides six renderers, including both _Alternate bodies.
		/// </summary>
		public void activateInvisibility() {
			transform.Find("GryphonBody").GetComponent<Renderer>().enabled = false;
			transform.Find("GryphonBody_Alternate").GetComponent<Renderer>().enabled = false;
			transform.Find("KnightBody").GetComponent<Renderer>().enabled = false;
			transform.Find("KnightBody_Alternate").GetComponent<Renderer>().enabled = false;
			transform.Find("GryphonWing").GetComponent<Renderer>().enabled = false;
			transform.Find("GryphonWingBack").GetComponent<Renderer>().enabled = false;
		}
		
		/// <summary>
		/// Re-enables only the four main renderers, then broadcasts updateCostume to the knight's
		/// hierarchy.
		/// </summary>
		public void deactivateInvisibility() {
			transform.Find("GryphonBody").GetComponent<Renderer>().enabled = true;
			transform.Find("KnightBody").GetComponent<Renderer>().enabled = true;
			transform.Find("GryphonWing").GetComponent<Renderer>().enabled = true;
			transform.Find("GryphonWingBack").GetComponent<Renderer>().enabled = true;
			BroadcastMessage ("updateCostume", SendMessageOptions.DontRequireReceiver);
		}
		
		/// <summary>
		/// Clamps HP to 0 and disables every collider on the knight and its children. No hits or
		/// pickups register until OnStartGame turns them back on. Time.timeScale stays at 0.3 after
		/// this method.
		/// </summary>
		private void Death() {
			HP = 0;
			currentWeapon.death();

			root.GetComponent<SFXManager>().stopAllSFXandAmbience();
			root.transform.Find("GlobalSFX").GetComponent<SFXManager>().stopAllSFXandAmbience();
			root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSoundForced("GryphonKnight_Death", gameObject);

			root.GetComponent<SFXManager>().pauseAllMusic();
			root.GetComponent<SFXManager>().playMusic("GryphonKnight_Death", false, false);

			anim.SetTrigger("Death");

			foreach (Collider2D trigger in GetComponents<Collider2D>())
			{
				trigger.enabled = false;
			}
			
			foreach (Collider2D trigger in GetComponentsInChildren<Collider2D>())
			{
				trigger.enabled = false;
			}
			
			root.SendMessage ("unsetFocus", SendMessageOptions.DontRequireReceiver);
			
			moveX = 0;
			moveY = 0;
			Time.timeScale = 0.3f;
			mainCamera.shake( 0.6f, Players.Oliver );
			root.BroadcastMessage( "OnBlink", new object[]{ 0.0f, 0.2f, 0.4f, 0.5f } );
			// With revive set, saveDeath is skipped, so dead stays false and TakeDamage still
			// works after the revive.
			if (revive == false) {
				saveDeath();
			}
		}
		
		/// <summary>
		/// A life is lost only above difficulty 0. For example, 0 lives on medium becomes -1, is
		/// clamped to 0, and OnGameOver is broadcast.
		/// </summary>
		private void saveDeath() {
			dead = true;
			root.BroadcastMessage("BCPlayerDeath", SendMessageOptions.DontRequireReceiver);
			
			if (GameState.GetInt("CurrentDifficulty") > 0) {
				extraLifes --;
			}
			
			
			GameState.SetInt("DeathsTotal", GameState.GetInt("DeathsTotal")+1);
			deathLoseMoney();
			
			if( extraLifes < 0 ) {
				extraLifes = 0;
				root.BroadcastMessage("OnGameOver");
			}
			
			GameState.SetInt("ExtraLifes", extraLifes);
			
			root.BroadcastMessage( "BCExtraLifeUpdate", extraLifes);
			// If a crossbuster swap is active, the weapon saved is the one from before the swap.
			if( lastWeaponIndex != currentWeaponIndex ) {
				GameState.SetInt("currentWeaponIndex", lastWeaponIndex);
			} else {
				GameState.SetInt("currentWeaponIndex", currentWeaponIndex);
			}
		}

		public void deathLoseMoney() {
			// Multiplication comes before integer division. For example, 250 money at 10 percent
			// loses 25, leaving 225, while 9 money loses 0.
			int penaltyMoney = money * moneyDeathPenalty / 100;
			money -= penaltyMoney;
			GameState.SetInt("permanentMoney", money );
			root.BroadcastMessage( "BCMoneyUpdate", money );
			root.BroadcastMessage( "BCOnCoinFX", new object[]{ transform.position, -penaltyMoney, new Color(1,0,0) } );
		}
		
		private void OnBlinkFinish() {
			// Only for a death without revive: it sets drifting axes and halves speed for the
			// fall, then fades the screen out.
			if ( HP <= 0 && revive == false) {
				if( playerFacingRight ) {
					moveX = 1.5f;
				} else {
					moveX = -1.5f;
				}
				moveY = -1.2f;
				moveSpeed *= 0.5f;
				root.BroadcastMessage("OnBlackScreenFadeOut", new object[]{ 1.0f, 1.0f } );
			}
		}
		
		/// <summary>
		/// Switches Update from the entry phase to player control and re-enables every collider.
		/// </summary>
		private void OnStartGame() {
			start = true;
			
			foreach (Collider2D trigger in GetComponents<Collider2D>())
			{
				trigger.enabled = true;
			}
			
			foreach (Collider2D trigger in GetComponentsInChildren<Collider2D>())
			{
				trigger.enabled = true;
			}
		}
		
		/// <summary>
		/// The parameters are position, money amount, doCombo, isFriendly and an optional coop
		/// flag. Coop kills are counted under their own GameState key.
		/// </summary>
		private void OnKill ( object[] parameters ) {
			Vector3 enemyTransform = (Vector3)parameters[ 0 ];
			int amountOfMoney = (int)parameters[ 1 ];
			bool doCombo = (bool)parameters[ 2 ];
			bool isFriendly = (bool)parameters[ 3 ];
			bool coopKill = (parameters.Length > 4) && (bool)parameters[ 4 ];

			float totalMultiplier = difficultyMoneyMultiplier * squireMultiplier;
			int currentMoney = 0;

			hasKilled = true;
			string killsKey = coopKill ? "CoopKillsToital" : "KillsTotal";
			int enemyKillCount = GameState.GetInt(killsKey);
			GameState.SetInt(killsKey, enemyKillCount + 1);

			// Only non-friendly kills reset comboMultiplier, extend the streak and refill the
			// timer.
			if( !isFriendly ) {
				comboMultiplier = 0;
				comboStreak ++;
				comboStreakTimeCounter = comboStreakTimeOut;
				root.BroadcastMessage("BCComboStreakUpdate", comboStreak);
				Achievement.setStat(AchievementConstants.ST_COMBO, comboStreak);
			}
			
			if( comboStreak > comboFirstThreshold ) {
				comboMultiplier = 1;
				if( comboStreak > comboSecondThreshold ) {
					comboMultiplier = 2;
					if( comboStreak > comboThirdThreshold ) {
						comboMultiplier = 3;
					}
				}
				// For example, a streak of 25 gives multiplier 2. Amount 10 on hard (2.0) with
				// squire multiplier 1.0 gives 40, floored.
				currentMoney = (int)(Mathf.FloorToInt( amountOfMoney * comboMultiplier * totalMultiplier ));
				money += currentMoney;
				root.BroadcastMessage( "BCMoneyUpdate", money );
				if (currentMoney > 0) {
					root.BroadcastMessage( "BCOnCoinFX", new object[]{ enemyTransform, currentMoney, null } );
				}
			} else if( doCombo ) {
				currentMoney = (int)(Mathf.FloorToInt( amountOfMoney * totalMultiplier ));
				money += currentMoney;
				root.BroadcastMessage( "BCMoneyUpdate", money );
				if (currentMoney > 0) {
					root.BroadcastMessage( "BCOnCoinFX", new object[]{ enemyTransform, currentMoney, null } );
				}
			}
			
			// Below the first threshold the displayed multiplier is 0.
			root.BroadcastMessage( "setComboGUIMultiplier", comboMultiplier * totalMultiplier, SendMessageOptions.DontRequireReceiver );
		}
		
		/// <summary>
		/// Also refills WP to the new maximum.
		/// </summary>
		public void setMaxWP ( int newMaxWP ) {
			maxWP = newMaxWP;
			WP = maxWP;
			root.BroadcastMessage( "BCWPUpdate", WP);
		}
		
		public void setMaxHP ( int newMaxHP) {
			maxHP = newMaxHP;
			HP = maxHP;
			root.BroadcastMessage( "BCHPUpdate", HP);
		}
		
		public void setMoneyMultiplier( float newMoneyMultiplier ) {
			squireMultiplier = newMoneyMultiplier;
			root.BroadcastMessage( "setComboGUIMultiplier", squireMultiplier * comboMultiplier * difficultyMoneyMultiplier, SendMessageOptions.DontRequireReceiver );
		}
		
		public void OnKnightHPRecovery(int amount) {
			// Each unit adds hitRatio, capped at maxHP. For example, amount 2 with hitRatio 17
			// from HP 70 gives 87, then 104 capped to 100.
			for(int i = amount; i > 0; i --) {
				if( HP < maxHP ) {
					HP += hitRatio;
					
					if( HP > maxHP ) {
						HP = maxHP;
					}
				}
			}
			
			root.BroadcastMessage( "BCHPUpdate", HP );
		}
		
		private void OnKnightHPup () {
			if( HP < maxHP ) {
				HP += hitRatio;
				
				if( HP > maxHP ) {
					HP = maxHP;
				}

				root.BroadcastMessage( "BCHPUpdate", HP );
			}
		}
		
		private void OnKnight1up () {
			// Only the field and GUI change here. saveDeath writes extraLifes to GameState.
			extraLifes ++;
			root.BroadcastMessage( "BCExtraLifeUpdate", extraLifes );
		}
		
		private void OnGodMode () {
			// Toggles only when a fixed file exists on the local disk.
			if (System.IO.File.Exists("C:/PinkBow")) {
				godMode = !godMode;
				root.BroadcastMessage( "BCGodModeToggle", godMode);
			}
		}

		/// <summary>
		/// This method and the two below pass cutscene and stage events on to the CoopActivator.
		/// </summary>
		public void OnCutsceneStart()
		{
			_coopActivator.CutsceneStart();
		}

		public void TryShowCoop()
		{
			_coopActivator.CutsceneOver();
		}
		
		private void BCStageBeaten()
		{
			_coopActivator.StageBeaten();
		}
		
	}
}
