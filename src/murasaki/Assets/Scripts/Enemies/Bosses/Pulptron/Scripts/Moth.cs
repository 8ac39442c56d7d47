/*
 * Drives a flying boss mount that carries a rider (the DoragoMurasaki ninja), flies within the
 * main camera's bounds, teleports next to the knight for melee attacks, and later flies alone
 * dropping powder before picking the rider up again. State entry handlers (the On* methods) reset
 * shared fields such as _velocity, _speed, _currentTopBoundOffset and the state machine counters,
 * then activate one Moves entry on the Moveset. The matching *Move method uses Time.deltaTime and
 * Time.time, so it expects to be called once per frame while that move is active. Moves report
 * progress by setting state machine triggers and integers, and they steer the ninja through its
 * own state machine. StartFight must run before any move, because it supplies the ninja, its state
 * machine and the knight's transform.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class Moth : MonoBehaviour
    {
        /// <summary>
        /// Animator bool that is true from the start of a teleport until the moth reappears beside
        /// the knight.
        /// </summary>
        private const string _animatorParameterTeleporting = "teleporting";
        private GameObject _root;
        private SFXManager _sfxManager;
        private Animator _animator;
        private Collider2D _collider;
        private DoragoMurasaki _ninja;
        private StateMachine _ninjaStateMachine;
        private MainCameraBahavior _camera;
        private StateMachine _stateMachine;
        private Moveset _moveset;
        private Transform _knightTransform;
        /// <summary>
        /// Direction per axis, multiplied by _speed and Time.deltaTime in UpdatePosition; the clamp
        /// methods flip or zero its components at the camera bounds.
        /// </summary>
        private Vector3 _velocity;
        private float _speed = 1f;
        /// <summary>
        /// Latched true by UnmountedFlyToNinjaMove once the moth is close enough to the ninja, and
        /// reset to false on entering UnmountedFlyToNinja.
        /// </summary>
        public bool ReachedMountDistance { get; private set; }
        private States _currentState;
        [SerializeField] private float _topBoundOffset = 0.8f;
        [SerializeField] private float _bottomBoundOffset = 0.5f;
        [SerializeField] private float _desiredDistanceFromKnight = 2f;
        [SerializeField] private float _distanceCheckInterval = 1f;
        private int _tempFlyDroppingPowderBounces = 0;
        [SerializeField] private Transform _defeatedPositionTransform;
        private float _nextDropPowderTime;
        /// <summary>
        /// Time accumulated after the teleport delay; zero marks the first frame, which picks the
        /// landing spot.
        /// </summary>
        private float _teleportTimeToShowUp = 0f;
        private Vector3 _teleportPosition;
        private float _teleportTime;
        private float _teleportMeleeTime;
        /// <summary>
        /// Set by OnExtraDamageHit; the horizontal dash and the melee move turn it into a counter
        /// stun, and DoStun clears it.
        /// </summary>
        private bool _cancelMelee = false;
        private float _counterStunEndTime;
        private bool _fightStarted = false;
        private float _nextDistanceCheckTime = 0f;
        /// <summary>
        /// Gap below the camera top used by vertical clamping; vertical flight and powder dropping
        /// each set their own value.
        /// </summary>
        private float _currentTopBoundOffset;

        [Header("Speeds")]
        [SerializeField] private float _horizontalFlightSpeed = 1f;
        [SerializeField] private float _verticalFlightSpeed = 1f;
        [SerializeField] private float _approachKnightDuringVerticalFlightSpeed = 0.8f;
        [SerializeField] private float _approachKnightSpeed = 1f;
        [SerializeField] private float _approachNinjaSpeed = 1f;
        [SerializeField] private float _defeatedFlightSpeed = 1.5f;
        [SerializeField] private float _dropPowderFlightSpeed = 1f;

        [Header("Powder")]
        [SerializeField] private float _dropPowderTopBoundOffset = 0.5f;
        [SerializeField] private Vector3 _dropPowderOffsetPosition;
        [SerializeField] private float _dropPowderInterval = 2f;
        [SerializeField] private GameObject _dropPowderPrefab;

        [Header("Teleport")]
        [SerializeField] private GameObject _teleportBlinkInFx;
        [SerializeField] private GameObject _teleportBlinkOutFx;
        [SerializeField] private float _teleportDelay = 1f;
        [SerializeField] private float _teleportDuration = 0.5f;
        [SerializeField] private float _teleportMeleeDelay = 0.5f;
        [SerializeField] private Vector2 _teleportMeleeOffset;
        [SerializeField] private Vector2 _teleportMeleeSize;

        [SerializeField] private float _meleeCounterStunDuration = 1;

        public enum Moves
        {
            Wait,
            MountedFlyVertical,
            MountedFlyHorizontal,
            MountedFlyToKnight,
            MountedTeleportToKnight,
            MountedMeleeAttackKnight,
            UnmountedFlyDroppingPowder,
            UnmountedFlyToNinja,
            Defeated,
            CounterStun
        }

        public enum States
        {
            Wait,
            MountedFlyVertical,
            MountedFlyHorizontal,
            MountedFlyToKnight,
            MountedTeleportAndAttack,
            UnmountedFlyDroppingPowder,
            UnmountedFlyToNinja,
            Defeated
        }

        private void OnEnable()
        {
            CacheComponents();
        }

        /// <summary>
        /// Runs on every enable and needs Camera.main to carry MainCameraBahavior and a scene
        /// object named "Root" that carries SFXManager.
        /// </summary>
        private void CacheComponents()
        {
            _stateMachine = GetComponent<StateMachine>();
            _moveset = GetComponent<Moveset>();
            _animator = GetComponent<Animator>();
            _collider = GetComponent<Collider2D>();
            _camera = Camera.main.GetComponent<MainCameraBahavior>();
            _root = GameObject.Find("Root");
            _sfxManager = _root.GetComponent<SFXManager>();
        }

        /// <summary>
        /// Stores the ninja and the knight, then triggers vertical flight to begin the first attack
        /// cycle.
        /// </summary>
        public void StartFight(DoragoMurasaki ninja)
        {
            _ninja = ninja;
            _ninjaStateMachine = ninja.GetComponent<StateMachine>();
            _knightTransform = GryphonKnight.GryphonKnight.instance.transform;
            _fightStarted = true;
            _currentState = States.MountedFlyHorizontal;
            _stateMachine.setTrigger("fly_vertical");
        }

        /// <summary>
        /// Switches the state machine straight to Defeated rather than setting a trigger, so the
        /// switch does not wait for a transition.
        /// </summary>
        public void EndFight()
        {
            _fightStarted = false;
            _stateMachine.switchState("Defeated");
        }

        /// <summary>
        /// Counts the sickles thrown during vertical flight; OnMountedFlyVertical resets this
        /// counter to zero.
        /// </summary>
        public void AddSickleThrow()
        {
            _stateMachine.addInteger("fly_sickle_throws_counter", 1);
        }

        public void OnExtraDamageHit()
        {
            _cancelMelee = true;
        }

        /// <summary>
        /// Recomputes horizontal drift only once every _distanceCheckInterval seconds, so the moth
        /// holds a set distance from the knight without jittering each frame.
        /// </summary>
        private void TryUpdateHorizontalVelocity()
        {
            if (Time.time < _nextDistanceCheckTime)
            {
                return;
            }

            _nextDistanceCheckTime = Time.time + _distanceCheckInterval;
            var distance = Mathf.Abs(transform.position.x - _knightTransform.position.x);
            var isLooingRight = transform.localScale.x > 0;
            // Too close gives +1 and too far gives -1, relative to the facing. For example, with
            // the knight on the left, the scale is 1; at a distance of 1.5 against the desired 2,
            // x becomes 0.8 * 1 * 1 = 0.8, so the moth moves right, away from the knight.
            var direction = distance < _desiredDistanceFromKnight ? 1 : -1;
            var modifier = isLooingRight ? 1 : -1;
            _velocity.x = _approachKnightDuringVerticalFlightSpeed * direction * modifier;
        }

        /// <summary>
        /// Moves by _velocity and then clamps to the camera. It returns true only if a clamp with
        /// bounce enabled reversed the velocity.
        /// </summary>
        private bool UpdatePosition(bool bounceHorizontal, bool bounceVertical)
        {
            var position = transform.position;
            position += _velocity * _speed * Time.deltaTime;
            var movedOutside = ClampPosition(ref position, bounceHorizontal, bounceVertical);
            transform.position = position;
            return movedOutside;
        }

        private bool ClampPosition(ref Vector3 position, bool bounceHorizontal, bool bounceVertical)
        {
            // The non-short-circuit | makes sure both axes are clamped even when the horizontal
            // clamp already returned true.
            return ClampHorizontalPosition(ref position, bounceHorizontal)
                | ClampVerticalPosition(ref position, bounceVertical);
        }

        /// <summary>
        /// Clamps only while moving outward past a bound. With bounce the x velocity is reversed
        /// and true is returned; without bounce it is zeroed and false is returned.
        /// </summary>
        private bool ClampHorizontalPosition(ref Vector3 position, bool bounce)
        {
            var result = false;

            if (_velocity.x > 0f && position.x > _camera.rightBound)
            {
                _velocity.x = bounce ? -_velocity.x : 0f;
                position.x = _camera.rightBound;
                result = bounce;
            }
            else if (_velocity.x < 0f && position.x < _camera.leftBound)
            {
                _velocity.x = bounce ? -_velocity.x : 0f;
                position.x = _camera.leftBound;
                result = bounce;
            }

            return result;
        }

        /// <summary>
        /// Bounds are the camera edges pulled inward by _currentTopBoundOffset and
        /// _bottomBoundOffset.
        /// </summary>
        private bool ClampVerticalPosition(ref Vector3 position, bool bounce)
        {
            var result = false;
            var topBound = _camera.topBound - _currentTopBoundOffset;
            var bottomBound = _camera.bottomBound + _bottomBoundOffset;

            if (position.y > topBound && _velocity.y > 0f)
            {
                _velocity.y = bounce ? -_velocity.y : 0f;
                // The y of the frame before is kept rather than snapping to the bound, so the moth
                // stops just inside it.
                position.y = transform.position.y;
                result |= bounce;
            }
            else if (position.y < bottomBound && _velocity.y < 0f)
            {
                _velocity.y = bounce ? -_velocity.y : 0f;
                position.y = transform.position.y;
                result |= bounce;
            }

            return result;
        }

        /// <summary>
        /// Returns true once the target is reached. The check compares squared distance with
        /// reachDistance, so a reachDistance of 2 means within about 1.41 units. Converting to
        /// Vector2 drops z, so the moth never moves in depth.
        /// </summary>
        private bool FlyToTarget(Transform target, float reachDistance, string reachTrigger)
        {
            Vector2 direction = target.position - transform.position;
            if (direction.sqrMagnitude > reachDistance)
            {
                _velocity = direction.normalized;
                SetHorizontalFlip(_velocity.x < 0f);
                // Clamps to the camera without bouncing, so the chase stops at an edge instead of
                // reversing.
                UpdatePosition(false, false);
                return false;
            }

            // Passing null or an empty trigger lets callers handle arrival themselves.
            if (!string.IsNullOrEmpty(reachTrigger))
            {
                _stateMachine.setTrigger(reachTrigger);
            }

            return true;
        }

        /// <summary>
        /// Vertical flight bounces between the top and bottom bounds while drifting horizontally to
        /// keep its distance and keeps facing the knight.
        /// </summary>
        public void MountedFlyVerticalMove()
        {
            TryUpdateHorizontalVelocity();
            UpdatePosition(false, true);
            LookAtKnight();
        }

        /// <summary>
        /// Dashes side to side, and each bounce off a horizontal bound adds one to both bounce
        /// counters read by the state machine.
        /// </summary>
        public void MountedFlyHorizontalMove()
        {
            var movedHorizontallyOutside = UpdatePosition(true, false);

            // An extra damage hit during the dash stuns the moth instead of letting it continue.
            if (_cancelMelee)
            {
                DoStun();
                return;
            }

            if (!movedHorizontallyOutside)
            {
                return;
            }

            _stateMachine.addInteger("fly_horizontal_bounces", 1);
            _stateMachine.addInteger("fly_horizontal_counter", 1);
        }

        /// <summary>
        /// Stops the moth, consumes the cancel flag and starts the CounterStun move for
        /// _meleeCounterStunDuration seconds.
        /// </summary>
        void DoStun()
        {
            _velocity = Vector2.zero;
            _cancelMelee = false;

            _counterStunEndTime = Time.time + _meleeCounterStunDuration;
            _moveset.clearAndActivateMove((int)Moves.CounterStun);
        }

        /// <summary>
        /// Once the stun time has passed, each call adds one to both horizontal counters, the same
        /// as a dash bounce.
        /// </summary>
        public void CounterStunMove()
        {
            if (Time.time < _counterStunEndTime)
            {
                return;
            }

            _stateMachine.addInteger("fly_horizontal_bounces", 1);
            _stateMachine.addInteger("fly_horizontal_counter", 1);
        }

        /// <summary>
        /// Reaching within about 1.41 units of the knight fires the powder trigger.
        /// </summary>
        public void MountedFlyToKnightMove()
        {
            FlyToTarget(_knightTransform, 2f, "fly_powder");
        }

        /// <summary>
        /// Waits _teleportDelay, then a further _teleportDuration, before reappearing. With a delay
        /// of 1 and a duration of 0.5, the moth shows up about 1.5 s after entering the state.
        /// </summary>
        public void MountedTeleportToKnightMove()
        {
            if (Time.time < _teleportTime)
            {
                return;
            }

            if (_teleportTimeToShowUp == 0f)
            {
                // Lands one unit behind the knight's facing. If that spot is outside the camera,
                // it lands one unit on the other side instead.
                var direction = _knightTransform.localScale.x > 0f ? -1 : 1;
                var newX = _knightTransform.position.x + direction;
                if (newX < _camera.leftBound || newX > _camera.rightBound)
                {
                    newX = _knightTransform.position.x - direction;
                }

                _teleportPosition = _knightTransform.position;
                _teleportPosition.x = newX;
                // Keeps the moth's own depth so the jump does not change its draw order.
                _teleportPosition.z = transform.position.z;
            }

            _teleportTimeToShowUp += Time.deltaTime;
            if (_teleportTimeToShowUp < _teleportDuration)
            {
                return;
            }

            // Reappears, faces the knight, drops any pending cancel, tells the ninja the teleport
            // ended and schedules the melee after _teleportMeleeDelay.
            transform.position = _teleportPosition;
            LookAtKnight();
            _cancelMelee = false;
            _animator.SetBool(_animatorParameterTeleporting, false);
            InstantiateBlinkFx(_teleportBlinkInFx);
            _ninja.TeleportEnded();
            _teleportMeleeTime = Time.time + _teleportMeleeDelay;
            _moveset.clearAndActivateMove((int)Moves.MountedMeleeAttackKnight);
        }

        /// <summary>
        /// Counts the teleport and sends the moth back to horizontal flight; both melee outcomes
        /// end here.
        /// </summary>
        private void UpdateStateMachineOnTeleportEnded()
        {
            _stateMachine.addInteger("fly_teleport_counter", 1);
            _stateMachine.setTrigger("fly_horizontal");
        }

        public void MountedMeleeAttackKnightMove()
        {
            // A hit before the swing cancels the melee: the moth is stunned and the cycle still
            // moves on.
            if (_cancelMelee)
            {
                DoStun();
                UpdateStateMachineOnTeleportEnded();
                return;
            }

            if (Time.time < _teleportMeleeTime)
            {
                return;
            }

            DoMeleeAttackIfNotCanceled();
            UpdateStateMachineOnTeleportEnded();
        }

        void DoMeleeAttackIfNotCanceled()
        {
            if (_cancelMelee)
            {
                return;
            }

            _ninja.DoMeleeAttack();
        }

        /// <summary>
        /// State entry sets the velocity to (0, 1), so the moth first climbs until the top clamp
        /// zeroes y. With both axes then zero, it heads toward the farther horizontal bound and
        /// bounces between the sides.
        /// </summary>
        public void UnmountedFlyDroppingPowderMove()
        {
            if (_velocity.x == 0f && _velocity.y == 0f)
            {
                var distanceToRightBound = _camera.rightBound - transform.position.x;
                var distanceToLeftBound = transform.position.x - _camera.leftBound;
                _velocity.x = distanceToRightBound > distanceToLeftBound ? 1 : -1;
            }

            UpdatePosition(true, false);
            SetHorizontalFlip(_velocity.x < 0f);
            TryDropPowder();

            // Leaves as soon as the ninja reports that it is waiting for the moth.
            if (_ninja.WaitingMoth)
            {
                _stateMachine.setTrigger("fly_to_ninja");
            }
        }

        /// <summary>
        /// Looks for the knight on the player's parent first. On a match it broadcasts BCKnightHit
        /// even when the knight is invulnerable, and it checks for a coop avatar only when there is
        /// no knight.
        /// </summary>
        private void TryDamageKnightOrCoopAvatar(Transform player)
        {
            var knight = player.parent.GetComponent<GryphonKnight.GryphonKnight>();
            if (knight != null)
            {
                _root.BroadcastMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);
                if (!knight.isInvulnerable && !knight.invulnerableByPotion)
                {
                    knight.TakeDamage();
                }

                return;
            }

            var coopAvatar = player.GetComponent<CoopAvatar>();
            if (coopAvatar != null)
            {
                coopAvatar.TakeDamageIfNotInvulneerable();
            }
        }

        /// <summary>
        /// Drops powder only during level flight (y velocity zero) and no more often than once
        /// every _dropPowderInterval seconds.
        /// </summary>
        private void TryDropPowder()
        {
            if (_velocity.y != 0f || Time.time < _nextDropPowderTime)
            {
                return;
            }

            _nextDropPowderTime = Time.time + _dropPowderInterval;
            // The offset is subtracted, so a positive y in _dropPowderOffsetPosition drops the
            // powder below the moth.
            var position = transform.position - _dropPowderOffsetPosition;

            Instantiate(_dropPowderPrefab, position, Quaternion.identity);
            _sfxManager.playSound("Moth_Shoot", this.gameObject);
        }

        public void UnmountedFlyToNinjaMove()
        {
            // Stops chasing once the ninja is reached, about 0.95 units away since 0.9 is compared
            // with the squared distance.
            if (!ReachedMountDistance)
            {
                ReachedMountDistance = FlyToTarget(_ninja.transform, 0.9f, null);
            }

            // Leaving depends only on the ninja no longer waiting, not on ReachedMountDistance.
            // The collider stays off until powder dropping enables it again.
            if (_ninja.WaitingMoth)
            {
                return;
            }

            _collider.enabled = false;
            _stateMachine.setTrigger("fly_vertical");
        }

        public void WaitMove()
        {
        }

        /// <summary>
        /// Flies to the defeat position, within about 0.32 units, then snaps onto it exactly, faces
        /// with a scale of 1 and clears the moveset.
        /// </summary>
        public void DefeatedMove()
        {
            var reachedPosition = FlyToTarget(_defeatedPositionTransform, 0.1f, null);
            if (!reachedPosition)
            {
                return;
            }

            transform.position = _defeatedPositionTransform.position;
            SetHorizontalFlip(true);
            _moveset.clearMoveset();
        }

        /// <summary>
        /// Sets flip true, which gives a scale x of 1, when the knight is to the left;
        /// TryUpdateHorizontalVelocity and OnMountedFlyHorizontal read the facing as this sign.
        /// </summary>
        private void LookAtKnight()
        {
            var lookingRight = _knightTransform.transform.position.x < transform.position.x;
            SetHorizontalFlip(lookingRight);
        }

        /// <summary>
        /// A true flipLeft gives a scale x of 1 and false gives -1, and any previous scale
        /// magnitude is lost.
        /// </summary>
        private void SetHorizontalFlip(bool flipLeft)
        {
            var currentScale = transform.localScale;
            currentScale.x = flipLeft ? 1 : -1;
            transform.localScale = currentScale;
        }

        /// <summary>
        /// Spawns the effect at the moth, shifted 0.05 along negative z, and scales it to 1.5 times
        /// the prefab's scale.
        /// </summary>
        private void InstantiateBlinkFx(GameObject blinkPrefab)
        {
            var position = transform.position;
            position.z -= 0.05f;
            var fx = Instantiate(blinkPrefab, position, Quaternion.identity);
            fx.transform.localScale *= 1.5f;
        }

        #region States logic

        private void OnWait()
        {
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.Wait);
        }

        /// <summary>
        /// Starts the ninja's sickle throw and resets the sickle counter.
        /// </summary>
        private void OnMountedFlyVertical()
        {
            _ninjaStateMachine.setTrigger("shoot_sickle");
            _stateMachine.setInteger("fly_sickle_throws_counter", 0);
            _currentTopBoundOffset = _topBoundOffset;
            _speed = _verticalFlightSpeed;
            LookAtKnight();
            var distanceToTopBound = _camera.topBound - transform.position.y;
            var distanceToBottomBound = transform.position.y - _camera.bottomBound;
            // Heads toward the farther vertical edge. For example, with top 5, bottom -5 and y at
            // 1, the distances are 4 and 6, so the moth flies down.
            _velocity.y = distanceToTopBound > distanceToBottomBound ? 1 : -1;
            // Resetting the check time forces the next call to recompute the drift at once.
            _nextDistanceCheckTime = 0f;
            TryUpdateHorizontalVelocity();
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.MountedFlyVertical);
        }

        private void OnMountedFlyHorizontal()
        {
            _ninjaStateMachine.setTrigger("idle");
            _stateMachine.setInteger("fly_horizontal_bounces", 0);
            _speed = _horizontalFlightSpeed;
            // Dashes against the facing sign. A scale of 1 (knight on the left) gives a velocity
            // of -1, toward the knight.
            _velocity.x = -transform.localScale.x;
            _velocity.y = 0f;
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.MountedFlyHorizontal);
            _sfxManager.playSound("Moth_Dash", this.gameObject);
        }

        /// <summary>
        /// Resets the horizontal and teleport counters that the state machine builds up over the
        /// mounted cycle.
        /// </summary>
        private void OnMountedFlyToKnight()
        {
            _ninjaStateMachine.setTrigger("idle");
            _stateMachine.setInteger("fly_horizontal_counter", 0);
            _stateMachine.setInteger("fly_teleport_counter", 0);
            _speed = _approachKnightSpeed;
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.MountedFlyToKnight);
        }

        private void OnMountedTeleportAndAttack()
        {
            _ninjaStateMachine.setTrigger("teleport");
            _velocity.x = 0f;
            _velocity.y = 0f;
            // Zeroing this makes the first teleport frame pick a fresh landing spot.
            _teleportTimeToShowUp = 0f;
            _teleportTime = Time.time + _teleportDelay;
            _animator.SetBool(_animatorParameterTeleporting, true);
            InstantiateBlinkFx(_teleportBlinkOutFx);
            _moveset.clearAndActivateMove((int)Moves.MountedTeleportToKnight);
        }

        /// <summary>
        /// Re-enables the collider that UnmountedFlyToNinjaMove turned off and drops the rider.
        /// </summary>
        private void OnUnmountedFlyDroppingPowder()
        {
            _collider.enabled = true;
            _ninjaStateMachine.setTrigger("unmount");
            // Uses its own top offset, so the climb stops at a different height than vertical
            // flight.
            _currentTopBoundOffset = _dropPowderTopBoundOffset;
            _velocity.x = 0f;
            _velocity.y = 1f;
            _speed = _dropPowderFlightSpeed;
            _tempFlyDroppingPowderBounces = 0;
            // Setting the next drop time to now lets the first powder fall as soon as the climb
            // ends.
            _nextDropPowderTime = Time.time;
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.UnmountedFlyDroppingPowder);
        }

        /// <summary>
        /// Clears the latch so the chase toward the ninja runs again on each entry.
        /// </summary>
        private void OnUnmountedFlyToNinja()
        {
            ReachedMountDistance = false;
            _speed = _approachNinjaSpeed;
            _moveset.clearMoveset();
            _moveset.activateMove((int)Moves.UnmountedFlyToNinja);
        }

        /// <summary>
        /// Sets the defeat speed and starts the move that flies to the defeat position.
        /// </summary>
        private void OnDefeated()
        {
            _speed = _defeatedFlightSpeed;
            _moveset.clearAndActivateMove((int)Moves.Defeated);
        }

        #endregion
    }
}
