/*
 * Runs a boss who rides a moth and switches between mounted sickle attacks and ground attacks:
 * jumping, dashing, running, firing a cannon and remounting. While mounted, Update pins his x, y
 * and facing to the moth each frame. Each On… state handler prepares fields and activates one
 * Moves entry on the Moveset. The matching public …Move method advances that phase and ends it by
 * clearing the moveset or setting a state machine trigger. Flags such as _jumpAnimationDone,
 * _canShootCannon and _throwingSickle let moves wait for public hooks (DoJump,
 * ShootCannonAtCurrentTargetPosition, ThrowSickle) that are not called in this class. _velocity,
 * _position and _scale are shared scratch values that several methods overwrite.
 */
using MelteLor;
using GryphonKnight;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy
{
    public class DoragoMurasaki : MonoBehaviour
    {
        /// <summary>
        /// OnDeath checks this index against the knight's owned weapons to choose which reward
        /// cutscene to start.
        /// </summary>
        public int weaponAwardedIndex = 7;
        /// <summary>
        /// Receives BCBossHPUpdate at start and on every hit.
        /// </summary>
        public GameObject bossGUI;

        [SerializeField]
        private Transform _defeatedPositionTransform;

        [SerializeField]
        private float _jumpDecelerationSpeed = 4;
        [SerializeField]
        private float _defeatedKneeledDuration = 1.5f;

        [Header("Mounted")]
        [SerializeField]
        private Moth _moth;
        [SerializeField]
        private float _mountedJumpSpeed = 2;
        [SerializeField]
        private float _sickleThrowInterval = 1;
        [SerializeField]
        private GameObject _returningSicklePrefab;
        [SerializeField]
        private Transform _sicklePivot;

        [Header("Unmounted")]
        [SerializeField]
        private float _unmountedJumpSpeed = 3;
        [SerializeField]
        private float _dashSpeed = 6;
        [SerializeField]
        private float _dashDuration = 1;
        [SerializeField]
        private float _fallSpeed = 4;
        [SerializeField]
        private float _idleDuration = 1;
        [SerializeField]
        private float _runSpeed = 2;
        /// <summary>
        /// Seat position relative to the moth. The x is mirrored by the moth's horizontal scale.
        /// </summary>
        [SerializeField]
        private Vector2 _jumpToMothOffset = new Vector2(0.19f, 0.33f);

        [Header("Dash")]
        [SerializeField]
        private GameObject _dashFx;
        [SerializeField]
        private Transform _dashFxPivot;

        [Header("Cannon")]
        [SerializeField]
        private Transform _cannonPivot;

        [SerializeField]
        private GameObject _cannonProjectile;

        /// <summary>
        /// SetRandomCannonPattern picks one pattern per volley, and each transform is the target of
        /// one shot.
        /// </summary>
        [SerializeField]
        private CannonPattern[] _cannonPatterns;

        [SerializeField]
        private float _cannonShotsInterval = 1;
        [SerializeField]
        private float _cannonPatternShotsInterval = 3;
        private GryphonKnight.GryphonKnight _knight;
        private MainCameraBahavior _camera;
        private GameObject root;
        private Animator _animator;

        /// <summary>
        /// While true, Update snaps him to the moth, and the bottom bound is the camera's instead
        /// of the ground.
        /// </summary>
        private bool _mounted;
        private bool _jumpedToMoth;
        /// <summary>
        /// Gate for the jump moves: they do not move until this is set, either directly or through
        /// DoJump.
        /// </summary>
        private bool _jumpAnimationDone;
        /// <summary>
        /// True from OnMount until the remount jump lands.
        /// </summary>
        public bool WaitingMoth { get; private set; }

        private Vector2 _jumpToMothTargetPosition;
        private float _horizontalJumpSpeed;
        private float _verticalJumpSpeed;
        private float _topBoundOffset;
        private float _bottomBoundOffset;
        /// <summary>
        /// Counts finished ground idles since the last unmount; IdleMove uses it to choose the next
        /// attack.
        /// </summary>
        private int _idleOnGroundCount;

        private float _idleEndTime;
        private float _dashEndTime;
        private bool _faceKnight;

        private float _runTargetX;
        private List<Transform> _currentCannonPatternTransforms;
        /// <summary>
        /// Index of the next target in the current pattern, and the number of shots already fired.
        /// </summary>
        private int _cannonShotsCount;
        private float _nextCannonShotTime;
        /// <summary>
        /// Armed by UnmountedShootPatternMove after aiming, and consumed by
        /// ShootCannonAtCurrentTargetPosition so each aim allows exactly one shot.
        /// </summary>
        private bool _canShootCannon;
        private float _defeatedOnKneesEndTime;
        private bool _alive;

        private bool _cutsceneStarted;
        private StateMachine _stateMachine;
        private Moveset _moveset;

        /// <summary>
        /// Reused scratch values. _scale keeps the y and z captured in Start, so writes change only
        /// the x.
        /// </summary>
        private Vector2 _velocity;
        private Vector3 _position;
        private Vector3 _scale;

        private const string _animatorParameterMounted = "mounted";
        private const string _animatorParameterRun = "run";
        private const string _animatorParameterShootingCannon = "shootingCannon";

        private const string _animatorTriggerSickleThrow = "sickleThrow";
        private const string _animatorTriggerSickleCatch = "sickleCatch";
        private const string _animatorTriggerJumpStart = "jumpStart";
        private const string _animatorTriggerJumpEnd = "jumpEnd";
        private const string _animatorTriggerDash = "dash";
        private const string _animatorTriggerDefeated = "defeated";
        private const string _animatorTriggerDefeatedHitGround = "defeatedHitGround";
        private const string _animatorTriggerGetUp = "getUp";
        private const string _animatorTriggerMelee = "melee";

        private const string _animatorParameterTeleporting = "teleporting";

        private float _nextSickleThrowTime;
        private bool _throwingSickle;
        private ReturningSickle _currentReturningSickle;


		#region Unity functions

        private void Start()
        {
            _mounted = true;
            _knight = GryphonKnight.GryphonKnight.instance;
            _camera = Camera.main.GetComponent<MainCameraBahavior>();
            root = GameObject.Find("Root");
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
            // Only in FinalStage is the boss GUI shown from here.
            if (Application.loadedLevelName == "FinalStage")
            {
                bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);
            }

            _stateMachine = GetComponent<StateMachine>();
            _moveset = GetComponent<Moveset>();
            // Captures the starting z and scale so later writes, which touch only x and y, keep
            // them.
            _position = transform.position;
            _scale = transform.localScale;
            _animator = GetComponent<Animator>();
            _animator.SetBool(_animatorParameterMounted, true);
        }

        private void Update()
        {
            TryFollowMoth();
            CheckReturningSickle();
            TryFaceKnight();
        }

        /// <summary>
        /// Copies the moth's x, y and horizontal scale. z stays the value held in _position.
        /// </summary>
        private void TryFollowMoth()
        {
            if (_mounted == false)
            {
                return;
            }

            Transform mothTransform = _moth.transform;
            _position.x = mothTransform.position.x;
            _position.y = mothTransform.position.y;
            _scale.x = mothTransform.localScale.x;
            transform.position = _position;
            transform.localScale = _scale;
        }

        private void CheckReturningSickle()
        {
            // Does nothing until the thrown sickle reports Returned.
            if (_throwingSickle == false || _currentReturningSickle == null || _currentReturningSickle.Returned == false)
            {
                return;
            }

            State currentState = _stateMachine.getCurrentState();
            // The catch animation plays only if he is still mounted in a shoot or idle state. The
            // sickle is destroyed and the cooldown starts in every case, so another throw can
            // follow.
            bool idleState = currentState.name == "MountedShoot" || currentState.name == "Idle";
            if (_mounted && idleState)
            {
                _animator.SetTrigger(_animatorTriggerSickleCatch);
            }

            Destroy(_currentReturningSickle.gameObject);
            _currentReturningSickle = null;
            _nextSickleThrowTime = Time.time + _sickleThrowInterval;
            _throwingSickle = false;
        }

        /// <summary>
        /// Only on the ground, and only while _faceKnight is set, such as during idle and after a
        /// dash.
        /// </summary>
        private void TryFaceKnight()
        {
            if (_mounted || _faceKnight == false)
            {
                return;
            }

            bool faceLeft = transform.position.x > _knight.transform.position.x;
            SetHorizontalFlip(faceLeft);
        }

        private void SetHorizontalFlip(bool faceLeft)
        {
            // By convention, x scale 1 faces left and -1 faces right; RunToTargetX and the cannon
            // aiming rely on this.
            _scale.x = faceLeft ? 1 : -1;
            transform.localScale = _scale;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Ends the moth and any sickle still flying, starts the outcome cutscene, flashes and
        /// slows time to 0.3, records achievements outside FinalStage, and switches to Defeated
        /// last.
        /// </summary>
        private void OnDeath()
        {
            _moth.EndFight();
            if(_currentReturningSickle != null)
            {
                _currentReturningSickle.EndFight();
            }

            if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(weaponAwardedIndex))
            {
                root.BroadcastMessage("startCutscene", "Ninja02WeaponPrize");
            }
            else
            {
                root.BroadcastMessage("startCutscene", "Ninja02WeaponOwned");
            }
            root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });
            Time.timeScale = 0.3f;
            if (Application.loadedLevelName != "FinalStage")
            {
                Achievement.unlockAchievement(AchievementConstants.AC_NINJA_STAGE_PART_2);
                // The no-hit achievement needs IsHit to be false and a difficulty above 0.
                if (!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0)
                {
                    Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_NINJA_STAGE_PART_2);
                }
            }
            // Reset after the checks so the flag does not carry over into the next fight.
            GameState.SetBool("IsHit", false);

			if(MelteLor.GameState.GetBool("fightingWithCrossbuster"))
			{
				Achievement.addToCollection(AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER, "Dorago");
			}

            _stateMachine.switchState(States.Defeated.ToString());
        }

        private void OnHit()
        {
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
        }

        private void OnExtraDamageHit()
        {
            _moth.OnExtraDamageHit();
        }

        public void startFight()
        {
            // Set to true here and read back in OnDeath.
            GameState.SetBool("fightingWithCrossbuster", true);
            _alive = true;
            _moth.StartFight(this);
        }

        private void OnIdle()
        {
            // IdleMove does nothing until this time passes.
            _idleEndTime = Time.time + _idleDuration;
            _moveset.clearAndActivateMove((int)Moves.Idle);
        }

        private void OnMountedShoot()
        {
            _moveset.clearAndActivateMove((int)Moves.MountedShoot);
        }

        private void OnMountedTeleportAndAttack()
        {
            _moveset.clearAndActivateMove((int)Moves.MountedTeleportAndAttack);
            _animator.SetBool(_animatorParameterTeleporting, true);
        }

        /// <summary>
        /// Restarts the ground attack cycle and places him at the seat position before the jump.
        /// For example, _mountedJumpSpeed 2 gives a horizontal speed of ±1 and a vertical speed of
        /// 2. _jumpAnimationDone is set so the jump starts at once, without waiting for DoJump.
        /// </summary>
        private void OnUnmountAndDash()
        {
			_idleOnGroundCount = 0;
            _faceKnight = true;
            _mounted = false;
            _animator.SetBool(_animatorParameterMounted, false);
            _animator.SetTrigger(_animatorTriggerJumpStart);
            _horizontalJumpSpeed = GetHorizontalJumpSpeed(_mountedJumpSpeed * 0.5f);
            _verticalJumpSpeed = _mountedJumpSpeed;
            _jumpAnimationDone = true;

            transform.position = GetJumpToMothPosition();

            _moveset.clearAndActivateMove((int)Moves.JumpToKnight);
        }

        /// <summary>
        /// Example: offset (0.19, 0.33) with moth scale -1 gives (-0.19, 0.33) from the moth. z is
        /// kept so the sprite depth does not change.
        /// </summary>
        private Vector3 GetJumpToMothPosition()
        {
            Vector3 offset = _jumpToMothOffset;
            offset.x *= _moth.transform.localScale.x;
            Vector3 jumpToTarget = _moth.transform.position + offset;
            jumpToTarget.z = transform.position.z;
            return jumpToTarget;
        }

        public void TeleportEnded()
        {
            _animator.SetBool(_animatorParameterTeleporting, false);
        }

        private void OnUnmountedShootPattern()
        {
            _animator.SetBool(_animatorParameterRun, true);
            _faceKnight = false;
            // Runs to the horizontal center of the camera view; bounds 0 and 10 give x = 5.
            _runTargetX = _camera.leftBound + (_camera.rightBound - _camera.leftBound) * 0.5f;
            _cannonShotsCount = 0;
            _moveset.clearAndActivateMove((int)Moves.RunToPosition);
        }

        private void OnUnmountedAttackKnight()
        {
            _horizontalJumpSpeed = GetHorizontalJumpSpeed(_unmountedJumpSpeed * 0.75f);
            _verticalJumpSpeed = _unmountedJumpSpeed;
            _animator.SetTrigger(_animatorTriggerJumpStart);
            // Unlike the unmount jump, this one waits for DoJump before moving.
            _jumpAnimationDone = false;
            _moveset.clearAndActivateMove((int)Moves.JumpToKnight);
        }

        internal void DoMeleeAttack()
        {
            _animator.SetTrigger(_animatorTriggerMelee);
        }

        /// <summary>
        /// Faces the moth, then waits in MountMove until the moth comes within range.
        /// </summary>
        private void OnMount()
        {
            WaitingMoth = true;
            _jumpedToMoth = false;

            bool faceLeft = _moth.transform.position.x < transform.position.x;
            SetHorizontalFlip(faceLeft);
            _moveset.clearAndActivateMove((int)Moves.Mount);
        }

        private void OnDefeated()
        {
            _alive = false;
            // If he is on the ground (within 0.05 of ground y) and unmounted, he kneels at once
            // with 1 extra second. Otherwise he is knocked away from the knight, with x speed -1
            // when the knight is to his right and y speed 2, and DefeatedMove makes him fall to
            // the ground.
            if (_mounted == false && Mathf.Abs(transform.position.y - _defeatedPositionTransform.position.y) < 0.05f)
            {
                // Death from unmounted state
                TriggerKneelAnimation(extraTime: 1);
            }
            else
            {
                // Death from mounted state OR unmounted state in the air
                _mounted = false;
                bool knightOnTheRight = transform.position.x < _knight.transform.position.x;
                _velocity.x = knightOnTheRight ? -1 : 1;
                _velocity.y = 2;
                _animator.SetTrigger(_animatorTriggerDefeated);
            }
            root.GetComponent<SFXManager>().playSound("Dorago_Death", gameObject);
            _moveset.clearAndActivateMove((int)Moves.Defeated);
        }

        #endregion

		#region Move functions

        /// <summary>
        /// Returns a speed signed toward the knight; at equal x it is positive.
        /// </summary>
        private float GetHorizontalJumpSpeed(float speed)
        {
            if (transform.position.x > _knight.transform.position.x)
            {
                return -speed;
            }
            return speed;
        }

        private float GetBottomBound()
        {
            if (!_mounted)
            {
                return _defeatedPositionTransform.position.y;
            }

            return _camera.bottomBound;
        }

        /// <summary>
        /// Moves from the current transform position by _velocity times deltaTime. x is clamped to
        /// the camera bounds only while moving sideways. y is clamped at the bottom whenever moving
        /// vertically, but at the top only while rising. The return value, true when any clamp
        /// happened, is the landing or wall signal for the dash and fall moves.
        /// </summary>
        private bool MoveByVelocity()
        {
            _position = transform.position;
            _position += (Vector3)_velocity * Time.deltaTime;
            bool hitBounds = false;
            float topBound = _camera.topBound - _topBoundOffset;
            float bottomBound = GetBottomBound() + _bottomBoundOffset;
            if (_velocity.x != 0)
            {
                if (_position.x < _camera.leftBound || _position.x > _camera.rightBound)
                {
                    _position.x = Mathf.Clamp(_position.x, _camera.leftBound, _camera.rightBound);
                    hitBounds = true;
                }
            }
            if (_velocity.y != 0)
            {
                if (_position.y < bottomBound || (_position.y > topBound && _velocity.y > 0))
                {
                    _position.y = Mathf.Clamp(_position.y, bottomBound, topBound);
                    hitBounds = true;
                }
            }

            transform.position = _position;

            return hitBounds;
        }

        /// <summary>
        /// faceRight is true when the target lies to his left. Scale 1 then gives velocity
        /// -_runSpeed, so he moves left. Example: x = 8, target 5, run speed 2: he moves left, and
        /// the move ends once x &lt;= 5. The caller then snaps x to the target to remove any
        /// overshoot.
        /// </summary>
        private bool RunToTargetX()
        {
            bool faceRight = _runTargetX < transform.position.x;
            _scale.x = faceRight ? 1 : -1;
            transform.localScale = _scale;
            _velocity.x = _runSpeed * -_scale.x;
            _velocity.y = 0;
            MoveByVelocity();

            float distance = transform.position.x - _runTargetX;
            return faceRight && distance <= 0 || !faceRight && distance > 0;
        }

        private void SetRandomCannonPattern()
        {
            int index = UnityEngine.Random.Range(0, _cannonPatterns.Length);
            CannonPattern pattern = _cannonPatterns[index];
            float reverse = UnityEngine.Random.value;
            // Copies the pattern so that reversing it does not change the serialized array. About
            // half of the volleys run in reverse order.
            _currentCannonPatternTransforms = new List<Transform>(pattern.Transforms);

            if (reverse < 0.5f)
            {
                _currentCannonPatternTransforms.Reverse();
            }
        }

        public void IdleMove()
        {
            // Waits only on the ground and only after the idle time.
            if (_mounted || Time.time < _idleEndTime)
            {
                return;
            }

            _idleOnGroundCount++;
            // Count 1, and any count above 3, dashes; 2 fires the cannon pattern; 3 remounts.
            // OnUnmountAndDash resets the count to 0.
            switch (_idleOnGroundCount)
            {
                default:
                    _stateMachine.setTrigger(_animatorTriggerDash);
                    break;
                case 2:
                    _stateMachine.setTrigger("shoot_pattern");
                    break;
                case 3:
                    _stateMachine.setTrigger("mount");
                    break;
            }
        }

        public void MountedShootMove()
        {
            // Only one sickle may be out at a time. The flag is set before the animation, and the
            // sickle object itself is created in ThrowSickle.
            if (_throwingSickle || Time.time < _nextSickleThrowTime)
            {
                return;
            }
            _throwingSickle = true;
            _animator.SetTrigger(_animatorTriggerSickleThrow);
        }

        public void MountedTeleportAndAttackMove()
        {
        }

        /// <summary>
        /// Rises and slows; just past the apex, once vertical speed reaches -0.2, it stops and
        /// hands over to the dash animation. Example: vertical 3 with deceleration 4 reaches the
        /// apex after 0.75 s and stops about 0.05 s later. The dash movement starts in
        /// DoDashToKnight.
        /// </summary>
        public void JumpToKnightMove()
        {
            if (!_jumpAnimationDone)
            {
                return;
            }

            _velocity.x = _horizontalJumpSpeed;
            _velocity.y = _verticalJumpSpeed;
            MoveByVelocity();
            _verticalJumpSpeed -= _jumpDecelerationSpeed * Time.deltaTime;

            if (_verticalJumpSpeed <= -0.2f)
            {
                _animator.SetTrigger(_animatorTriggerDash);
                _velocity.x = 0;
                _velocity.y = 0;
                _moveset.clearMoveset();
            }
        }

        /// <summary>
        /// During the dash, touching a bound ends it early by moving the end time into the past.
        /// After that he falls straight down at _fallSpeed until the bottom clamp reports landing,
        /// which triggers idle and the landing animation.
        /// </summary>
        public void DashToKnightMove()
        {

            if (Time.time < _dashEndTime)
            {
                if (MoveByVelocity())
                {
                    // Hit bounds. Stop dash.
                    _dashEndTime = Time.time - 1;
                }
            }
            else
            {
                _faceKnight = true;
                _velocity.x = 0;
                _velocity.y = -_fallSpeed;
                if (MoveByVelocity())
                {
                    _moveset.clearMoveset();
                    _stateMachine.setTrigger("idle");
                    _animator.SetTrigger(_animatorTriggerJumpEnd);
                }
            }
        }

        public void RunToPositionMove()
        {
            bool endMove = RunToTargetX();
            if (endMove == false)
            {
                return;
            }

            _position = transform.position;
            _position.x = _runTargetX;
            transform.position = _position;
            // The first shot is held back by one second.
            _nextCannonShotTime = Time.time + 1;
            SetRandomCannonPattern();
            _animator.SetBool(_animatorParameterRun, false);
            _animator.SetBool(_animatorParameterShootingCannon, true);
            _moveset.clearAndActivateMove((int)Moves.UnmountedShootPattern);
        }

        /// <summary>
        /// The volley ends when the count reaches the pattern length; an empty pattern ends at
        /// once. Otherwise it aims at the next target and arms a single shot.
        /// </summary>
        public void UnmountedShootPatternMove()
        {
            if (_cannonShotsCount >= _currentCannonPatternTransforms.Count)
            {
                _animator.SetBool(_animatorParameterShootingCannon, false);
                _moveset.clearMoveset();
                _stateMachine.setTrigger("idle");
                return;
            }

            if (_canShootCannon == false)
            {
                _nextCannonShotTime = Time.time + _cannonShotsInterval;
                LookAtCurrentCannonTargetPosition();
                _canShootCannon = true;
            }
        }

        /// <summary>
        /// Does nothing until the moth reports it is within mount distance.
        /// </summary>
        public void MountMove()
        {
            if (_moth.ReachedMountDistance == false)
            {
                return;
            }

            if (_jumpedToMoth == false)
            {
                _jumpedToMoth = true;
                _jumpAnimationDone = false;
                _jumpToMothTargetPosition = GetJumpToMothPosition();
                Vector2 mothDirection = _jumpToMothTargetPosition - (Vector2)transform.position;
                float horizontalDistance = mothDirection.x;
                float verticalDistance = Mathf.Abs(mothDirection.y);
                // Plans an arc that peaks 1.25 times the vertical gap above the start and then
                // drops 0.25 of the gap onto the seat. With g = 4 and a gap of 2: peak 2.5, rise
                // time t1 = sqrt(5/4) ≈ 1.118, fall time t2 = sqrt(0.25) = 0.5, vy = sqrt(20) ≈
                // 4.472. A horizontal gap of 3 then gives vx = 3 / 1.618 ≈ 1.854.
                float maxVerticalDistance = verticalDistance * 1.25f;
                float d = -_jumpDecelerationSpeed;
                float t1 = Mathf.Sqrt(-2 * maxVerticalDistance / d);
                float t2 = Mathf.Sqrt(2 * (verticalDistance - maxVerticalDistance) / d);

                _velocity.x = horizontalDistance / (t1 + t2);
                _velocity.y = Mathf.Sqrt(-2 * d * maxVerticalDistance);
                _animator.SetTrigger(_animatorTriggerJumpStart);
            }
            else if(_jumpAnimationDone)
            {
				MoveByVelocity();
                _velocity.y -= _jumpDecelerationSpeed * Time.deltaTime;
                // Lands when falling and at or below the seat height. Setting _mounted hands
                // control back to TryFollowMoth.
                if (_velocity.y <= 0 && transform.position.y <= _jumpToMothTargetPosition.y)
                {
                    _velocity = Vector2.zero;
                    WaitingMoth = false;
                    _mounted = true;
                    _animator.SetBool(_animatorParameterMounted, true);
                    _animator.SetTrigger(_animatorTriggerJumpEnd);
                }
            }
        }

        public void DefeatedMove()
        {
            // A non-zero x speed marks the knockback fall. MoveByVelocity clamps y at the ground
            // height because _mounted is false.
            if(_velocity.x != 0)
            {
                MoveByVelocity();
                _velocity.y -= _jumpDecelerationSpeed * Time.deltaTime;
                if (transform.position.y <= _defeatedPositionTransform.position.y)
                {
                    _velocity.y = 0;
                    _velocity.x = 0;
                    TriggerKneelAnimation(extraTime: 0);
                }
            }
            else if (Time.time >= _defeatedOnKneesEndTime)
            {
                _runTargetX = _defeatedPositionTransform.position.x;
                _animator.SetTrigger(_animatorTriggerGetUp);
                _animator.SetBool(_animatorParameterRun, true);
                _moveset.clearMoveset();
            }
        }

        private void TriggerKneelAnimation(float extraTime)
        {
            _defeatedOnKneesEndTime = Time.time + _defeatedKneeledDuration + extraTime;
            _animator.SetTrigger(_animatorTriggerDefeatedHitGround);
        }

        public void PrepareForCutsceneMove()
        {
            // Runs to _runTargetX, the x set by DefeatedMove, then snaps to it exactly.
            // _cutsceneStarted blocks DoWalkToCutscenePosition from restarting the walk.
            bool endMove = RunToTargetX();
            if (endMove == false)
            {
                return;
            }

            _velocity.x = 0;
            _moveset.clearMoveset();
            _position = transform.position;
            _position.x = _runTargetX;
            transform.position = _position;

            _faceKnight = true;
            _cutsceneStarted = true;
            _animator.SetBool(_animatorParameterRun, false);
        }

        #endregion

        #region Sickle

        public void ThrowSickle()
        {
            // The sickle is given the pivot to return to. CheckReturningSickle destroys it once it
            // is back.
            GameObject returningSickleObject = (GameObject)Instantiate(_returningSicklePrefab, _sicklePivot.position, Quaternion.identity);
            _currentReturningSickle = returningSickleObject.GetComponent<ReturningSickle>();
            _currentReturningSickle.SetReturnToTransform(_sicklePivot);
        }

        public void CatchSickle()
        {
            _moth.AddSickleThrow();
        }

        #endregion

        #region Cannon

        /// <summary>
        /// Fires once per aim at the current target, then advances the index. A pattern of 3 fires
        /// at indices 0, 1 and 2, and then UnmountedShootPatternMove ends the volley.
        /// </summary>
        public void ShootCannonAtCurrentTargetPosition()
        {
            if (_canShootCannon == false)
            {
                return;
            }

            _canShootCannon = false;
            Transform targetPositionTransform = _currentCannonPatternTransforms[_cannonShotsCount];
            GameObject projectileObject = (GameObject)Instantiate(_cannonProjectile, _cannonPivot.position, Quaternion.identity);
            NinjaFireworksProjectile projectile = projectileObject.GetComponent<NinjaFireworksProjectile>();
            projectile.SetTargetPosition(targetPositionTransform.position);
            _cannonShotsCount++;
            _nextCannonShotTime = Time.time + _cannonShotsInterval;
        }

        /// <summary>
        /// Faces the target, then measures the angle between straight ahead (-scale.x, 0) and the
        /// direction to the target. Dividing by 90 maps straight ahead to 0 and straight up or down
        /// to 1; for example, 45° gives 0.5.
        /// </summary>
        private void LookAtCurrentCannonTargetPosition()
        {
            Transform targetTransform = _currentCannonPatternTransforms[_cannonShotsCount];

            bool faceLeft = targetTransform.position.x < transform.position.x;
            SetHorizontalFlip(faceLeft);

            Vector2 cannonToTarget = targetTransform.position - transform.position;
            Vector2 straightCannon = new Vector2(-transform.localScale.x, 0);
            cannonToTarget.Normalize();
            straightCannon.Normalize();
            float angle = Vector2.Angle(straightCannon, cannonToTarget);
            float zeroToOneAngle = angle / 90;
            _animator.SetFloat("cannonShotAngle", zeroToOneAngle);
        }

        #endregion

        #region Others

        /// <summary>
        /// The dash velocity is aimed once, at the knight's position at this moment, and scaled to
        /// _dashSpeed. If the positions match, normalizing leaves a zero vector. The effect is
        /// mirrored when he faces right (scale x &lt; 0).
        /// </summary>
        public void DoDashToKnight()
        {
            _faceKnight = false;
            _dashEndTime = Time.time + _dashDuration;
            _velocity = (Vector2)(_knight.transform.position - transform.position);
            _velocity.Normalize();
            _velocity *= _dashSpeed;
            Vector3 dashFxPosition = _dashFxPivot.position;
            GameObject dashFxObject = (GameObject)Instantiate(_dashFx, dashFxPosition, Quaternion.identity);
            if (transform.localScale.x < 0)
            {
                dashFxObject.transform.localScale = new Vector3(-1, 1, 1);
            }
            _moveset.clearAndActivateMove((int)Moves.DashToKnight);
        }

        public void DoWalkToCutscenePosition()
        {
            if (_cutsceneStarted)
            {
                return;
            }
            _moveset.clearAndActivateMove((int)Moves.PrepareForCutscene);
        }

        public void DoJump()
        {
            // Releases the gate checked by JumpToKnightMove and MountMove.
            _jumpAnimationDone = true;
        }

        #endregion

        private void destroyedByBossManager()
        {
            // Removes the moth along with the boss.
            GameObject.Destroy(_moth.gameObject);
        }

        [Serializable]
        public class CannonPattern
        {
            public string Name;
            public Transform[] Transforms;
        }

        /// <summary>
        /// Activated by casting to int, so the order of the entries is the value the Moveset
        /// receives.
        /// </summary>
        public enum Moves
        {
            Idle,
            MountedShoot,
            MountedTeleportAndAttack,
            JumpToKnight,
            DashToKnight,
            RunToPosition,
            UnmountedShootPattern,
            Mount,
            Defeated,
            PrepareForCutscene
        }

        /// <summary>
        /// Defeated is passed to switchState by its ToString() name, so these names must match the
        /// state machine's state names.
        /// </summary>
        public enum States
        {
            Idle,
            MountedShoot,
            MountedTeleportAndAttack,
            Unmount,
            UnmountedAttackKnight,
            UnmountedShootPattern,
            Mount,
            Defeated
        }
    }
}
