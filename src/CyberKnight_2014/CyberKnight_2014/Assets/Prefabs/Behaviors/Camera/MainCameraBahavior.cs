/*
 * Drives a scrolling 2D camera that, once a start message arrives, moves at a set velocity each
 * frame and announces every velocity change to objects under Root through OnCameraChangeVelocity
 * broadcasts. Update moves an unsnapped base position, oldPosition, and LateUpdate snaps the
 * result to the pixel grid, so neither snapping nor shake offsets feed back into movement. Message
 * handlers for nodes, turns and scripted moves set the velocity. Trigger callbacks track hazards
 * on screen, and when none remain, coroutines ramp the speed up. Shakes are timed per player with
 * gamepad rumble, and screen size changes are rebroadcast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelteLor;
using MelteLor.Platforms;
using GryphonKnight;


public class MainCameraBahavior : MonoBehaviour{

    public float speed;

    private GameObject root;

    public bool boostSpeed;

    /// <summary>
    /// speedBoost is the target multiplier (1 + boost), speedBoostAccel is how fast the boost grows
    /// or shrinks per second, and speedBosstDelay is the wait in seconds before it ramps up.
    /// </summary>
    public float speedBoost, speedBoostAccel, speedBosstDelay;

    /// <summary>
    /// Set while the camera is parked on a node. It blocks a new boost and turns repeated enter
    /// messages into no-ops until OnBCLeftNode.
    /// </summary>
    private bool inNode;

    /// <summary>
    /// Current per-axis speed. Where Update, OnBCLeftNode and updateCurrentBoost rebuild
    /// moveVector, speedx is multiplied by direction; the turn and scripted-move handlers use it as
    /// it is.
    /// </summary>
    private float speedx, speedy;
    /// <summary>
    /// Inspector speed, kept so OnBCLeftNode can scale it by the multipliers it receives.
    /// </summary>
    private float originalSpeedX, originalSpeedY;

    private Vector3 moveVector;

    public bool credits;

    /// <summary>
    /// Horizontal sign. It starts at 0, so the first horizontal Update frame after start differs
    /// from the player's facing and sets it to 1 or -1.
    /// </summary>
    private int direction;
    
    public float aspectRatio = 16f/9f;

	private Transform bottomBoundTransform;
	private Transform topBoundTransform;
	private Transform leftBoundTransform;
	private Transform rightBoundTransform;

    /// <summary>
    /// originalPos is taken when the first shake begins; positionAtTheEndOfCutscene is the exact
    /// spot a scripted move lands on.
    /// </summary>
    private Vector3 originalPos, positionAtTheEndOfCutscene;
    /// <summary>
    /// Seconds left in a scripted move; zero means none is running.
    /// </summary>
    private float timeToStopOnCutscene;
    public const float SHAKE_AMOUNT = 0.05f;

    /// <summary>
    /// Horizontal speed gets the facing sign; vertical speed is used as it is. Example: speedx 4
    /// with direction -1 gives (-4, speedy).
    /// </summary>
    public Vector2 speedVector {
        get {
            return new Vector2(speedx * direction, speedy);
        }
    }


    /// <summary>
    /// Each bound reads the world position of a child marker found in Awake; if that child is
    /// missing, the field is null and reading the bound throws.
    /// </summary>
    public float bottomBound
    {
        get {
            return bottomBoundTransform.position.y;
        }
    }

    public float topBound
    {
        get {
            return topBoundTransform.position.y;
        }
    }

    public float leftBound
    {
        get {
            return leftBoundTransform.position.x;
        }
    }

    public float rightBound
    {
        get {
            return rightBoundTransform.position.x;
        }
    }


	/// <summary>
	/// Child markers are looked up by name once, and all four speed fields start at the inspector
	/// speed.
	/// </summary>
	void Awake(){
        root = GameObject.Find("Root");
		bottomBoundTransform = transform.Find("CameraBoundsBottom");
		topBoundTransform = transform.Find("CameraBoundsTop");
		leftBoundTransform = transform.Find("CameraBoundsLeft");
		rightBoundTransform = transform.Find("CameraBoundsRight");
		speedx = speedy = originalSpeedY = originalSpeedX = speed;
        moveVector = new Vector3 (speedx, speedy, 0f);
    }

    /// <summary>
    /// Stays false until OnStartGame; until then Update only keeps oldPosition in step.
    /// </summary>
    bool start = false;
	// Use this for initialization
	void Start () {
        originalPos = transform.position;
        // A zero resolution makes the first check differ from the real screen size, so
        // OnResolutionChanged is broadcast unless the height reads 0.
        _currentResolution = Vector2Int.zero;
        UpdateRenderScaleIfResolutionChanged();
        UpdateConsoleResolution();
    }

    void UpdateConsoleResolution()
    {
    }

	// Update is called once per frame
	void Update () {
        UpdateConsoleResolution();
        UpdateRenderScaleIfResolutionChanged();
        if (start) {
            if (!credits) {
                // The camera follows the player's facing only while travelling horizontally; a
                // flip rebuilds moveVector and broadcasts it.
                if (speedy == 0) {
                    if (direction != (GryphonKnight.GryphonKnight.instance.playerFacingRight ? 1 : -1)) {
                        direction = GryphonKnight.GryphonKnight.instance.playerFacingRight ? 1 : -1;
                        moveVector = new Vector3(speedx * direction, speedy, 0f);
                        root.BroadcastMessage("OnCameraChangeVelocity", (Vector2)moveVector);

                        signalWay();
                    }
                }
            }
            // The current position becomes the base only if something else moved it. A position
            // equal to the last value LateUpdate snapped (shake offsets included) is ignored, so
            // sub-pixel progress kept in oldPosition is not lost to rounding.
            if (transform.position != oldPosition){
                    if(transform.position != snappedPosition) {
                        oldPosition = transform.position;
                    }
            }
            // Moves from the unsnapped base. Example: base x 10.03, velocity 2 and deltaTime 0.02
            // give 10.07, whatever was drawn last frame.
            transform.position = oldPosition + moveVector*Time.deltaTime;
            oldPosition = transform.position;
            if (boostSpeed) {
                updateSpeedBoost();
            }
            // These run after oldPosition is stored, so a shake offset moves only the drawn
            // position, and the end of a cutscene can overwrite both.
            updateShake();
            updateCutscene();
        } else {
            // Keeps the base current before start, so the first moving frame does not jump back.
            oldPosition = transform.position;
        }
    }

    /// <summary>
    /// Refits the camera to aspectRatio when the resolution broadcast reaches this object.
    /// </summary>
    void OnResolutionChanged() {
        CameraBahavior.keepAspectRatio(GetComponent<Camera>(), aspectRatio);
    }

    private Vector2Int _currentResolution;
    /// <summary>
    /// Polled every frame; broadcasts to Root only when the screen size differs from the last
    /// accepted one.
    /// </summary>
    private void UpdateRenderScaleIfResolutionChanged()
    {
        if (UnityEngine.Screen.width == _currentResolution.x &&
            UnityEngine.Screen.height == _currentResolution.y)
        {
            return;
        }

        if (UnityEngine.Screen.height == 0) // Fullscreen loading sometimes results in (0, 0) so we don't have to update.
        {
            return;
        }

        // These are stored only after the zero-height check, so a 0-height frame is tried again on
        // the next frame, while the same size repeated is ignored.
        _currentResolution.x = UnityEngine.Screen.width;
        _currentResolution.y = UnityEngine.Screen.height;
        
        root.BroadcastMessage("OnResolutionChanged");
    }

    /// <summary>
    /// oldPosition is the unsnapped, unshaken base; snappedPosition is what LateUpdate last wrote,
    /// letting Update tell its own rounding from outside moves.
    /// </summary>
    private Vector3 oldPosition;
    private Vector3 snappedPosition;
    /// <summary>
    /// Snaps after all Update moves so the drawn position sits on the pixel grid.
    /// </summary>
    void LateUpdate() {
        transform.position = CameraBahavior.snapToNearestPixel(transform.position, GetComponent<Camera>());
        snappedPosition = transform.position;
    }
    
    /// <summary>
    /// Replaces the applied velocity without touching speedx, speedy or direction and without
    /// broadcasting; the next rebuild elsewhere overrides it.
    /// </summary>
    public void setMoveVector(Vector2 velocity) {
        moveVector = velocity;
    }

    /// <summary>
    /// Hazards inside the camera trigger, added in OnTriggerStay2D and removed on exit or by the
    /// pruning below. A boost starts only when this set is empty and a hazard has been seen since
    /// the last scripted move.
    /// </summary>
    private HashSet<GameObject> visibleHazards = new HashSet<GameObject>();
    private bool _isBoosting = false;
    private bool _canBoost = false;
    /// <summary>
    /// Velocity without boost, taken when a boost starts; zero means nothing to restore.
    /// </summary>
    private Vector2 preBoostingVelocity = Vector2.zero;
    private void updateSpeedBoost() {
        // Drops destroyed objects, Junk-tagged ones, and those whose own or parent renderer is not
        // visible.
        visibleHazards.RemoveWhere(x => x == null ||
            x.tag == "Junk" ||
            (x.transform.parent != null && x.tag == "Junk") ||
            (x.GetComponent<Renderer>() != null && ! x.GetComponent<Renderer>().isVisible) ||
            (x.transform.parent != null && x.transform.parent.GetComponent<Renderer>() != null && ! x.transform.parent.GetComponent<Renderer>().isVisible));
        if (visibleHazards.Count == 0 && ! _isBoosting && ! inNode && _canBoost) {
            _isBoosting = true;
            // Divides out any boost left by an unfinished ramp-down to recover the base. Example:
            // speedx 6 with _currentBoost 0.5 gives 4.
            preBoostingVelocity = new Vector2(speedx, speedy) / (1 + _currentBoost);
            _currentBoost = 0.0f;
            StartCoroutine(startSpeedBoost());
        } else if ((visibleHazards.Count > 0 || timeToStopOnCutscene > 0) && (preBoostingVelocity != Vector2.zero) && _isBoosting) {
            _isBoosting = false;
            StartCoroutine(stopSpeedBoost());
        } else if (moveVector == Vector3.zero) {
            _isBoosting = false;
            preBoostingVelocity = Vector2.zero;
        }
    }
    
    private float _currentBoost = 0.0f;

    /// <summary>
    /// Lowers the boost by speedBoostAccel per second, clamped at 0, and applies it each frame; a
    /// new boost setting _isBoosting again ends the loop.
    /// </summary>
    IEnumerator stopSpeedBoost()
    {
        while (_currentBoost > 0 && ! _isBoosting)
        {
            _currentBoost = _currentBoost - speedBoostAccel * Time.deltaTime;
            _currentBoost = _currentBoost < 0 ? 0 : _currentBoost;
            updateCurrentBoost();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// After the delay, raises the boost until 1 + boost reaches speedBoost, clamping the last
    /// step. Example: speedBoost 1.5, accel 1 and 0.1 s frames reach 0.5 in five steps.
    /// </summary>
    IEnumerator startSpeedBoost()
     {
        yield return new WaitForSeconds(speedBosstDelay);
        while (1 + _currentBoost < speedBoost && _isBoosting)
        {
            _currentBoost = _currentBoost + speedBoostAccel * Time.deltaTime;
            _currentBoost = 1 + _currentBoost > speedBoost ? speedBoost - 1 : _currentBoost;
             updateCurrentBoost();
             yield return new WaitForEndOfFrame();
         }
     }

     /// <summary>
     /// Multiplies the saved base velocity by 1 + boost, puts the facing sign back on x and
     /// broadcasts the result.
     /// </summary>
     void updateCurrentBoost() {
        speedx = preBoostingVelocity.x * (1 + _currentBoost);
        speedy = preBoostingVelocity.y * (1 + _currentBoost);
        moveVector = new Vector3(speedx * direction, speedy, 0f);
        root.BroadcastMessage("OnCameraChangeVelocity", (Vector2)moveVector);
     }

    /// <summary>
    /// Remaining shake seconds per player. A player stays in this map only while shaking, so an
    /// empty map means no shake.
    /// </summary>
    private Dictionary<Players, float> _playersShakeDuration = new Dictionary<Players, float>(2);
    /// <summary>
    /// Scales SHAKE_AMOUNT; ShakeForPlayer only ever raises it.
    /// </summary>
    private float shakeIntensityModifier = 1f;

    public bool isShaking {
        get {
            return _playersShakeDuration.Count > 0;
        }
    }
    private void updateShake() {
        if (_playersShakeDuration.Count == 0) {
            return;
        }

        // While paused, times are set to 0 so the calls below remove them and stop rumble in this
        // same frame.
        if (Time.timeScale == 0) {
            stopShake();
        }

        UpdateShakeForPlayer(Players.Oliver);
        UpdateShakeForPlayer(Players.Squire);

        // Once no player is shaking, the unshaken base is restored and the velocity announced
        // again.
        if (_playersShakeDuration.Count == 0) {
            transform.position = oldPosition;
            oldPosition = transform.position;
            root.BroadcastMessage("OnCameraChangeVelocity", (Vector2)moveVector);
        } else {

            // Offsets from the base by a random point within SHAKE_AMOUNT times the modifier, e.g.
            // up to 0.1 at modifier 2. The base itself is unchanged, so offsets do not build up
            // across frames.
            transform.position =
             oldPosition + Random.insideUnitSphere * SHAKE_AMOUNT * shakeIntensityModifier;
        }
         
    }

    /// <summary>
    /// Counts one player's shake down and stops their rumble when it runs out.
    /// </summary>
    private void UpdateShakeForPlayer(Players player) {
        if (!_playersShakeDuration.ContainsKey(player)) {
            return;
        }
        _playersShakeDuration[player] -= Time.deltaTime;
        if (_playersShakeDuration[player] <= 0)
        {
            _playersShakeDuration.Remove(player);
            Platform.instance.stopGamepadRumble(player);
        }
    }

    /// <summary>
    /// Counts a scripted move down and turns boosting off meanwhile. When time runs out, the camera
    /// stops, broadcasts zero velocity and lands exactly on the target, so frame-time rounding
    /// leaves no error.
    /// </summary>
    private void updateCutscene() {
         if (timeToStopOnCutscene > 0) {
            _canBoost = false;
            timeToStopOnCutscene -= Time.deltaTime;
             if (timeToStopOnCutscene <= 0) {
                 speedx = 0;
                 speedy = 0;
                 moveVector = Vector3.zero;
                 root.BroadcastMessage("OnCameraChangeVelocity", Vector2.zero);
                 timeToStopOnCutscene = 0;
                 transform.position = positionAtTheEndOfCutscene;
                 oldPosition = transform.position;
            }
         }
    }

    /// <summary>
    /// Projectiles and junk leaving the trigger are destroyed unless still rendered; hazard-tagged
    /// objects, or children of them, leave the hazard set.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other){
         if (other.tag == "Projectile" || other.tag == "SquireProjectile" || other.tag == "Junk") {
             if(! other.GetComponent<Renderer>().isVisible) {
                Destroy(other.gameObject);
             }
         }

        if (other.tag == "EnemyProjectile" || other.tag == "HazardProjectile" || other.tag == "Hazard" || other.tag == "Enemy" || (
                other.transform.parent != null &&
                (other.transform.parent.tag == "EnemyProjectile" ||
                other.transform.parent.tag == "HazardProjectile" ||
                other.transform.parent.tag == "Hazard" ||
                other.transform.parent.tag == "Enemy")))
        {
            visibleHazards.Remove(other.gameObject);
        }
    }

    /// <summary>
    /// Hazard-tagged colliders, or children of hazard-tagged parents, allow boosting and join the
    /// set; repeated calls add nothing because it is a set.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other) {
        if (other.tag == "EnemyProjectile" || other.tag == "HazardProjectile" || other.tag == "Hazard" || other.tag == "Enemy" || (
                other.transform.parent != null &&
                (other.transform.parent.tag == "EnemyProjectile" ||
                other.transform.parent.tag == "HazardProjectile" ||
                other.transform.parent.tag == "Hazard" ||
                other.transform.parent.tag == "Enemy")) && timeToStopOnCutscene == 0)
        {
                _canBoost = true;
                visibleHazards.Add(other.gameObject);
        }    
    }

    /// <summary>
    /// Here direction is the parameter, not the field. If the vertical sign differs from it,
    /// vertical speed takes it and horizontal speed reverses. Example: (5, 3) with -1 gives (-5,
    /// -3). Zero vertical speed is left as it is, since 0 times the sign is still 0.
    /// </summary>
    void OnChangeVerticalSpeed(int direction) {
        if (Mathf.Abs(speedy) * direction != speedy){
            speedy = Mathf.Abs (speedy) * direction;
            speedx = -speedx;
            moveVector = new Vector3 (speedx, speedy, 0f);
            root.BroadcastMessage ("OnCameraChangeVelocity", (Vector2)moveVector);
            signalWay();
        }
    }

    /// <summary>
    /// On a diagonal that is more horizontal than vertical, reverses the vertical sign, and through
    /// it the horizontal one.
    /// </summary>
    public void checkTurn() {
        if (Mathf.Abs (speedx) > Mathf.Abs (speedy) && speedy != 0) {
            if (speedy > 0) {
                OnChangeVerticalSpeed (-1);
            } else {
                OnChangeVerticalSpeed (1);
            }
        }
    }

    /// <summary>
    /// Stage direction matched by signalWay; the empty string matches no case, so no hint is sent.
    /// </summary>
    private string goingToEndStage;
    /// <summary>
    /// Stops on the node's x and y, keeping depth, and ends any boost ramp-up.
    /// </summary>
    void OnBCEnterNode(Node node) {
        if (!inNode) {
            inNode = true;
            goingToEndStage = "";
            speedx = 0;
            speedy = 0;
            moveVector = new Vector3 (speedx, speedy, 0f);
            _isBoosting = false;
            root.BroadcastMessage("OnCameraChangeVelocity", Vector2.zero);
            transform.position = new Vector3(node.transform.position.x, node.transform.position.y, transform.position.z);
        }
    }

    void setGoingToEndStage(string going) {
        goingToEndStage = going;
    }

    /// <summary>
    /// Broadcasts eight flags. All are false when the camera already moves toward the stage
    /// direction; otherwise one is set: index 0 for Up, 1 for Down, 2 for Left, 3 for Right.
    /// </summary>
    void signalWay() {
        switch (goingToEndStage) {
            case "Up":
                if (moveVector.y > 0) {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                } else {
                    root.BroadcastMessage("OnSetGoHands", new object[]{true, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case "Down":
                if (moveVector.y < 0) {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                } else {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, true, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case "Right":
                if (moveVector.x > 0) {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                } else {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, true, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case "Left":
                if (moveVector.x < 0) {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                } else {
                    root.BroadcastMessage("OnSetGoHands", new object[]{false, false, true, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
                }
                break;
        }
    }

    public void shake(float duration, Players player = Players.Both) {
        shake(duration, 1, player);
    }
    /// <summary>
    /// Uses int.MaxValue seconds, so the shake runs until stopShake.
    /// </summary>
    public void shakeInfinity(float intensity, Players player = Players.Both) {
        shake(int.MaxValue, intensity, player);
    }
    public void shake(float duration, float intensity, Players player = Players.Both) {
        if (player == Players.Both) {
            ShakeForPlayer(duration, intensity, Players.Oliver);
            ShakeForPlayer(duration, intensity, Players.Squire);
        } else {
            ShakeForPlayer(duration, intensity, player);
        }
    }

    /// <summary>
    /// A request shorter than the player's remaining shake is ignored, intensity and rumble
    /// included. Rumble starts only when the rumble setting reads Yes.
    /// </summary>
    private void ShakeForPlayer(float duration, float intensity, Players player) {
        float currentDuration = 0;
        if (_playersShakeDuration.TryGetValue(player, out currentDuration)
            && currentDuration > duration)
        {
            return;
        }

        if (_playersShakeDuration.Count == 0) {
            originalPos = transform.localPosition;
        }
        _playersShakeDuration[player] = duration;
        
        if (intensity > shakeIntensityModifier) {
            shakeIntensityModifier = intensity;
        }
        if (GameState.GetString("rumble") == "Yes") {
            Platform.instance.startGamepadRumble(intensity, player);
        }
    }

    /// <summary>
    /// Sets times to zero without removing them, so the next updateShake removes each player and
    /// stops their rumble.
    /// </summary>
    public void stopShake()
    {
        StopShakeForPlayer(Players.Oliver);
        StopShakeForPlayer(Players.Squire);
    }
    private void StopShakeForPlayer(Players player) {
        if (_playersShakeDuration.ContainsKey(player)) {
            _playersShakeDuration[player] = 0;
        }
    }

    /// <summary>
    /// newSpeed holds per-axis multipliers of the base speed. In credits mode x is reversed;
    /// horizontal paths follow the player's facing; vertical paths keep x as given. Example: (1,
    /// 0), base 3, facing left gives (-3, 0).
    /// </summary>
    void OnBCLeftNode(Vector2 newSpeed) {
        inNode = false;
        speedx = newSpeed.x * originalSpeedX;
        speedy = newSpeed.y * originalSpeedY;
        if (credits) {
            direction = -1;
        }
        else if (speedy == 0) {
            direction = GryphonKnight.GryphonKnight.instance.playerFacingRight ? 1 : -1;
        }
        else {
            direction = 1;
        }
        moveVector = new Vector3(speedx * direction, speedy, 0f);
        root.BroadcastMessage("OnCameraChangeVelocity", (Vector2)moveVector, SendMessageOptions.DontRequireReceiver);
        signalWay();
    }

    void OnStartGame() {
        start = true;
    }

    void OnCutsceneStart(){
        goingToEndStage = "";
    }
 
    /// <summary>
    /// Sets a straight velocity that reaches position after time seconds; updateCutscene then stops
    /// the camera on it. Example: (0, 0) to (10, 5) in 2 s gives (5, 2.5).
    /// </summary>
    void moveToPositionOnTime(Vector2 position, float time)
    {
        Vector2 speedVector = (position - (Vector2)transform.position) / time;
        speedx = speedVector.x;
        speedy = speedVector.y;
        moveVector = new Vector3(speedx, speedy, 0f);
        root.BroadcastMessage("OnCameraChangeVelocity", (Vector2)speedVector);
        positionAtTheEndOfCutscene = (Vector3)position;
        positionAtTheEndOfCutscene.z = transform.position.z;
        timeToStopOnCutscene = time;
    }

    /// <summary>
    /// Moves to a pixel-snapped target with x leading: x runs at full speed and y is scaled to
    /// arrive at the same time. Example: speed 4, dx 8, dy -2 take 2 s at (4, -1). If x already
    /// matches, y runs at full speed; a target equal to the position gives zero velocity and no
    /// countdown.
    /// </summary>
    void moveToPosition(Vector2 position){
        float totalMoveTime = 0;
        speedx = speedy = 0;
        position = CameraBahavior.snapToNearestPixel(position, GetComponent<Camera>());

        if (transform.position.x != position.x) {
            totalMoveTime = Mathf.Abs(position.x - transform.position.x) / speed;
            if (position.x - transform.position.x < 0) {
                speedx = -speed;
            } else {
                speedx = speed;
            }
        }  
        if (totalMoveTime == 0) {
            if (transform.position.y != position.y) {
                totalMoveTime = Mathf.Abs(position.y - transform.position.y) / speed;
                if (position.y - transform.position.y < 0) {
                    speedy = -speed;
                } else {
                    speedy = speed;
                }
            }
        } else {
            if (transform.position.y != position.y) {
                float speedyOnTime = Mathf.Abs(position.y - transform.position.y) / totalMoveTime;
                if (position.y - transform.position.y < 0) {
                    speedy = -speedyOnTime;
                } else {
                    speedy = speedyOnTime;
                }
            }
        }
        moveVector = new Vector3(speedx, speedy, 0f);
        root.BroadcastMessage ("OnCameraChangeVelocity", (Vector2)moveVector);
        positionAtTheEndOfCutscene = (Vector3)position;
        positionAtTheEndOfCutscene.z = transform.position.z;
        timeToStopOnCutscene = totalMoveTime;
    }
    
    /// <summary>
    /// Same as moveToPosition, but y leads and x is scaled to arrive at the same time.
    /// </summary>
    void moveToPositionVertical(Vector2 position){
        float totalMoveTime = 0;
        speedx = speedy = 0;
        position = CameraBahavior.snapToNearestPixel(position, GetComponent<Camera>());

        if (transform.position.y != position.y) {
            totalMoveTime = Mathf.Abs(position.y - transform.position.y) / speed;
            if (position.y - transform.position.y < 0) {
                speedy = -speed;
            } else {
                speedy = speed;
            }
        }  
        if (totalMoveTime == 0) {
            if (transform.position.x != position.x) {
                totalMoveTime = Mathf.Abs(position.x - transform.position.x) / speed;
                if (position.x - transform.position.x < 0) {
                    speedx = -speed;
                } else {
                    speedx = speed;
                }
            }
        } else {
            if (transform.position.x != position.x) {
                float speedxOnTime = Mathf.Abs(position.x - transform.position.x) / totalMoveTime;
                if (position.x - transform.position.x < 0) {
                    speedx = -speedxOnTime;
                } else {
                    speedx = speedxOnTime;
                }
            }
        }
        moveVector = new Vector3(speedx, speedy, 0f);
        root.BroadcastMessage ("OnCameraChangeVelocity", (Vector2)moveVector);
        positionAtTheEndOfCutscene = (Vector3)position;
        positionAtTheEndOfCutscene.z = transform.position.z;
        timeToStopOnCutscene = totalMoveTime;
    }
    /// <summary>
    /// Sets the base too, so Update moves on from here even when this position equals the last
    /// snapped one.
    /// </summary>
    public void SetCameraPosition(Vector3 position) {
        oldPosition = position;
        transform.position = oldPosition;
    }

    void OnUp(){
    }

    void OnUpRelease(){
    }

    void OnDown(){
    }

    void OnDownRelease(){
    }
}
