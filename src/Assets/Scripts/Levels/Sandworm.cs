/*
 * Moves a worm in straight lines at `speed` and lays sand tile prefabs behind it as it goes. It
 * does not move until `startMovement` is called. Long tiles are spaced `tileDistance` apart, using
 * timers worked out from distance over speed. Entering a turn-marker trigger that shares the
 * worm's parent schedules a turn: the worm snaps to the marker, starts the turn animation, and
 * `changeDirection` sets the new heading and lays a curve tile. A looping sound starts the first
 * time the renderer is visible, and the worm is destroyed once it leaves view after having been
 * seen.
 */
using MelteLor;
using UnityEngine;

public class Sandworm : MonoBehaviour
{
    private enum directionTypes
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Z used for the next tile; it starts 0.5 above the worm's own z.
    /// </summary>
    private float currentZ;

    /// <summary>
    /// Each spawned tile lowers `currentZ` by this amount, so tiles laid in turn never share a
    /// depth.
    /// </summary>
    private float zIteration = 0.001f;
    public float speed;

    private string nextDirection;
    private Vector2 nextTurnPosition;
    public float tileDistance = 0.33f;
    /// <summary>
    /// Where the next tile will be placed. It advances one `tileDistance` along the heading each
    /// time a tile is laid.
    /// </summary>
    private Vector2 nextTilePosition;
    private bool shouldTurn;
    /// <summary>
    /// While true, long tiles stop spawning, because the next tile must be the curve that
    /// `spawnCurveSandTile` lays.
    /// </summary>
    private bool nextIsCurve;
    public GameObject longSandTile;
    public GameObject curveSandTile;
    private bool startMoving;
    /// <summary>
    /// Seconds left until the worm reaches the marker it collided with.
    /// </summary>
    private float timeToReachTurn;
    /// <summary>
    /// Seconds until the next long tile. It starts at 0, so the first frame of movement lays a tile
    /// at the start position.
    /// </summary>
    private float timeToSpawnTile;
    private bool dead;
    private bool hasBeenSighted;
    /// <summary>
    /// Defaults to UP, matching the initial `currentSpeed` of (0, speed).
    /// </summary>
    private directionTypes currentDirection;
    private directionTypes lastDirection;
    private GameObject root;
    /// <summary>
    /// Velocity in units per second. It is zeroed when the worm snaps onto a turn marker and is
    /// reset by `changeDirection`.
    /// </summary>
    private Vector2 currentSpeed;

    private void Start()
    {
        root = GameObject.Find("Root");
        currentZ = transform.position.z + 0.5f;
        currentSpeed = new Vector2(0, speed);
        nextTilePosition = transform.position;
    }

    private void Update()
    {
        // Once dead, the worm stops moving and laying tiles, but the visibility check below still
        // runs.
        if (!dead)
        {
            if (startMoving)
            {
                if (!nextIsCurve)
                {
                    timeToSpawnTile -= Time.deltaTime;
                    if (timeToSpawnTile <= 0)
                    {
                        spawnLongSandTile();
                    }
                }

                transform.Translate(new Vector3(currentSpeed.x * Time.deltaTime,
                    currentSpeed.y * Time.deltaTime, 0));

                if (shouldTurn)
                {
                    // For example, a marker 0.5 away at speed 2 gives 0.25 s. When the timer runs
                    // out, the position is set exactly to the marker so any frame overshoot is
                    // discarded.
                    timeToReachTurn -= Time.deltaTime;
                    if (timeToReachTurn <= 0)
                    {
                        currentSpeed = new Vector2(0, 0);
                        transform.position = nextTurnPosition;
                        shouldTurn = false;
                        startTurn();
                    }
                }
            }
        }

        // `isVisible` is true while any camera renders the worm. The loop starts on the first
        // visible frame. After that, the first frame it is not visible stops the loop and destroys
        // the worm.
        if (GetComponent<Renderer>().isVisible)
        {
            if (!hasBeenSighted)
            {
                root.GetComponent<SFXManager>().playSound("Sandworm_Loop", this.gameObject);
            }

            hasBeenSighted = true;
        }
        else
        {
            if (hasBeenSighted)
            {
                root.GetComponent<SFXManager>().stopSFX("Sandworm_Loop");
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Lays a straight tile at `nextTilePosition`, rotated to the heading (UP 0°, LEFT 90°, DOWN
    /// 180°, RIGHT 270°). It then advances that position and reschedules itself.
    /// </summary>
    private void spawnLongSandTile()
    {
        GameObject longTile = null;
        switch (currentDirection)
        {
            case directionTypes.DOWN:
                longTile = Instantiate(longSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                    Quaternion.Euler(0, 0, 180));
                nextTilePosition += new Vector2(0, -tileDistance);
                break;
            case directionTypes.UP:
                longTile = Instantiate(longSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                    Quaternion.Euler(0, 0, 0));
                nextTilePosition += new Vector2(0, tileDistance);
                break;
            case directionTypes.RIGHT:
                longTile = Instantiate(longSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                    Quaternion.Euler(0, 0, 270));
                nextTilePosition += new Vector2(tileDistance, 0);
                break;
            case directionTypes.LEFT:
                longTile = Instantiate(longSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                    Quaternion.Euler(0, 0, 90));
                nextTilePosition += new Vector2(-tileDistance, 0);
                break;
        }

        if (longTile != null)
        {
            // Tiles are placed under the worm's parent rather than the worm, so they stay where
            // they were laid.
            longTile.transform.parent = transform.parent;
        }

        currentZ -= zIteration;
        var distance = nextTilePosition - (Vector2)transform.position;
        // Time until the worm reaches the next tile slot. For example, 0.33 / 1.1 speed = 0.3 s.
        timeToSpawnTile = (Mathf.Abs(distance.magnitude)) / currentSpeed.magnitude;
    }

    /// <summary>
    /// Lays the corner tile. Its rotation is picked from the pair of new and previous headings; for
    /// example, RIGHT then DOWN uses 0°, and LEFT then DOWN uses 90°. If the two headings are equal
    /// or opposite, no tile is laid and `nextTilePosition` does not move, but z still drops and the
    /// timer is recomputed.
    /// </summary>
    private void spawnCurveSandTile()
    {
        GameObject curveTile = null;
        switch (currentDirection)
        {
            case directionTypes.DOWN:
                if (lastDirection == directionTypes.RIGHT)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 0));
                    nextTilePosition += new Vector2(0, -tileDistance);
                }
                else if (lastDirection == directionTypes.LEFT)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 90));
                    nextTilePosition += new Vector2(0, -tileDistance);
                }

                break;
            case directionTypes.UP:
                if (lastDirection == directionTypes.RIGHT)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 270));
                    nextTilePosition += new Vector2(0, tileDistance);
                }
                else if (lastDirection == directionTypes.LEFT)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 180));
                    nextTilePosition += new Vector2(0, tileDistance);
                }

                break;
            case directionTypes.RIGHT:
                if (lastDirection == directionTypes.DOWN)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 180));
                    nextTilePosition += new Vector2(tileDistance, 0);
                }
                else if (lastDirection == directionTypes.UP)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 90));
                    nextTilePosition += new Vector2(tileDistance, 0);
                }

                break;
            case directionTypes.LEFT:
                if (lastDirection == directionTypes.DOWN)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 270));
                    nextTilePosition += new Vector2(-tileDistance, 0);
                }
                else if (lastDirection == directionTypes.UP)
                {
                    curveTile = Instantiate(curveSandTile, (Vector3)nextTilePosition + new Vector3(0f, 0, currentZ),
                        Quaternion.Euler(0, 0, 0));
                    nextTilePosition += new Vector2(-tileDistance, 0);
                }

                break;
        }

        if (curveTile != null)
        {
            curveTile.transform.parent = transform.parent;
        }

        currentZ -= zIteration;
        var distance = nextTilePosition - (Vector2)transform.position;
        // This divides by the new speed, so `changeDirection` must have set a non-zero
        // `currentSpeed` first.
        timeToSpawnTile = (Mathf.Abs(distance.magnitude)) / currentSpeed.magnitude;
        nextIsCurve = false;
    }

    /// <summary>
    /// Turns the stored marker name into a heading and velocity, keeping the old heading in
    /// `lastDirection` for the curve choice. A name not in the switch leaves heading and speed
    /// unchanged.
    /// </summary>
    private void changeDirection()
    {
        lastDirection = currentDirection;
        switch (nextDirection)
        {
            case "SandwormTurnLeft":
                currentDirection = directionTypes.LEFT;
                currentSpeed = new Vector2(-speed, 0);
                break;
            case "SandwormTurnRight":
                currentDirection = directionTypes.RIGHT;
                currentSpeed = new Vector2(speed, 0);
                break;
            case "SandwormTurnUp":
                currentDirection = directionTypes.UP;
                currentSpeed = new Vector2(0, speed);
                break;
            case "SandwormTurnDown":
                currentDirection = directionTypes.DOWN;
                currentSpeed = new Vector2(0, -speed);
                break;
        }

        spawnCurveSandTile();
    }

    private void OnHorizontalToVerticalAnimationEnd()
    {
        if (currentDirection == directionTypes.UP)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else if (currentDirection == directionTypes.DOWN)
        {
            transform.localScale = new Vector3(1, -1, 1);
        }
    }

    private void OnVerticalToHorizontalAnimationEnd()
    {
        transform.localScale = new Vector3(transform.localScale.x, 1, 1);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only these four collider names count as turn markers.
        if (other.name == "SandwormTurnLeft" || other.name == "SandwormTurnRight" || other.name == "SandwormTurnUp" 
            || other.name == "SandwormTurnDown")
        {
            // Markers count only if they share the worm's parent.
            if (other.gameObject.transform.parent == transform.parent)
            {
                nextDirection = other.name;
                nextTurnPosition = other.transform.position;
                // Disables the marker's collider so the same marker cannot schedule a second turn.
                other.enabled = false;
                shouldTurn = true;
                var distance = nextTurnPosition - (Vector2) transform.position;
                timeToReachTurn = (Mathf.Abs(distance.magnitude))/currentSpeed.magnitude;
                nextIsCurve = true;

                // Long tiles are paused while `nextIsCurve` is set, so this only keeps the timer
                // positive. `spawnCurveSandTile` replaces it later.
                if (timeToSpawnTile <= 0)
                {
                    timeToSpawnTile = 1;
                }
            }
        }
    }

    /// <summary>
    /// Sets the Animator's `UpOrDown` flag only for vertical turns and fires `Turn`. For horizontal
    /// turns, it mirrors the sprite on x: 1 for left, -1 for right.
    /// </summary>
    private void startTurn()
    {
        if (nextDirection == "SandwormTurnUp")
        {
            GetComponent<Animator>().SetBool("UpOrDown", true);
        }
        else if (nextDirection == "SandwormTurnDown")
        {
            GetComponent<Animator>().SetBool("UpOrDown", false);
        }

        GetComponent<Animator>().SetTrigger("Turn");

        if (nextDirection == "SandwormTurnLeft")
        {
            transform.localScale = new Vector3(1, transform.localScale.y, 1);
        }
        else if (nextDirection == "SandwormTurnRight")
        {
            transform.localScale = new Vector3(-1, transform.localScale.y, 1);
        }
    }

    public void startMovement()
    {
        startMoving = true;
    }

    /// <summary>
    /// Stops the loop whether or not the worm is visible, and plays the death sound only when it
    /// is. Setting `dead` halts movement and tile laying in `Update`.
    /// </summary>
    private void OnDeath()
    {
        root.GetComponent<SFXManager>().stopSFX("Sandworm_Loop");
        if(GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Sandworm_Death", this.gameObject);
        }
        dead = true;
    }
}
