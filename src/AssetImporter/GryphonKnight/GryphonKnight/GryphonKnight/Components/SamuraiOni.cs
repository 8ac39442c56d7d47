/*
 * An enemy that stays idle until the knight enters its node. It then waits delayToStart before
 * playing its entry, and walks after the entry animation ends. It moves horizontally toward the
 * knight and stops within distanceToStop or at an optional x limit. External attack-range objects
 * call attack and defend, which either fire one of three projectiles through animation events or
 * raise an absorbing guard. Update counts down the fire and guard timers. Looping move and absorb
 * sounds are started with playSound and faded to zero with setSFXVol.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;

public class SamuraiOni : MonoBehaviour
{
	public Node node;
	public float defendDuration = 3f;
	public float defendCooldown = 5f;
	public float moveSpeed = 1f;
	public float distanceToStop = 0.5f;
	/// <summary>
	/// Counts down only after startFight is set. The Enter trigger, entry sound and collider enable
	/// happen on the frame it crosses zero.
	/// </summary>
	public float delayToStart;
	public GameObject upProjectile;
	public GameObject frontProjectile;
	public GameObject diagonalProjectile;
	public float fireCooldown = 0.7f;
	public bool stopRight, stopLeft;
	public float stoppingPoint;

	bool dead;
	bool defending;
	bool startFight;
	bool isAttacking;
	/// <summary>
	/// defendCounter starts at -1 so the first guard is allowed at once. After that it times the
	/// guard's duration and then the cooldown.
	/// </summary>
	float defendCounter = -1, fireCooldownCounter;
	bool waiting = true, facingRight;
	GameObject root;
	GameObject shotPivot;
	Animator animator;
	

	void Start()
	{
		root = GameObject.Find("Root");
		shotPivot = transform.Find("ShotPivot").gameObject;
		animator = GetComponent<Animator>();
		// The fire counter starts full, so the first shot can only come fireCooldown seconds after
		// counting begins, and counting begins after the entry.
		fireCooldownCounter = fireCooldown;
	}

	void Update()
	{
		if (startFight)
		{
			if (waiting)
			{
				if (delayToStart > 0f)
				{
					delayToStart -= Time.deltaTime;
					if (delayToStart <= 0f)
					{
						animator.SetTrigger("Enter");
						root.GetComponent<SFXManager>().playSound("SamuraiOni_In", gameObject);
						GetComponent<Collider2D>().enabled = true;
					}
				}
			}
			else if (!dead)
			{
				faceKnight();
				if (animator.GetBool("Move"))
				{
					// The velocity takes its sign from localScale.x, which faceKnight flips, so
					// the walk direction follows the facing.
					GetComponent<Rigidbody2D>().velocity = new Vector2(moveSpeed * transform.localScale.x, 0f); 
					if (checkKnightDistance() < distanceToStop || stopAtLimit())
					{
						animator.SetBool("Move", false);
						GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						root.GetComponent<SFXManager>().setSFXVol("SamuraiOni_Move", 0, 0.5f);
					}
				}
				else
				{
					// It restarts only once the knight is beyond distanceToStop and no limit
					// applies. At a limit it stays put until the knight passes behind it: the
					// facing flips, and stopAtLimit then fails its scale check.
					if (checkKnightDistance() > distanceToStop && !stopAtLimit())
					{
						animator.SetBool("Move", true);
						GetComponent<Rigidbody2D>().velocity = new Vector2(moveSpeed * transform.localScale.x, 0f);
						root.GetComponent<SFXManager>().playSound("SamuraiOni_Move", gameObject, true);
					}
				}
				fireCooldownCounter -= Time.deltaTime;
				defendCounter -= Time.deltaTime;
				// The guard ends when its counter drops below zero, and the counter is reloaded
				// with defendCooldown. With the defaults, the guard lasts 3 seconds, then defend
				// is refused for 5 more.
				if (defending && defendCounter < 0f)
				{
					animator.SetBool("Absorb", false);
					root.GetComponent<SFXManager>().setSFXVol("SamuraiOni_Absorb", 0, 0.5f);
					defending = false;
					defendCounter = defendCooldown;
				}
			}
		}
	}

	bool stopAtLimit()
	{
		// The right limit applies only at or past stoppingPoint while scale.x is -1, and the left
		// limit is the mirror case with scale.x 1. Example: stopRight, stoppingPoint 10, x 10.2
		// and scale -1 means it stops; once the scale becomes 1, the limit no longer holds.
		return stopRight && transform.position.x >= stoppingPoint && transform.localScale.x == -1f ||
			stopLeft && transform.position.x <= stoppingPoint && transform.localScale.x == 1f;
	}

	void OnBCEnterNode(Node nodeReached)
	{
		if (nodeReached == node && !dead)
		{
			startFight = true;
		}
	}
	
	public void attack (GameObject attackRange)
	{
		// The trigger is chosen by the name of the range object that reported the knight.
		// isAttacking stays set until OnAttackAnimationEnd, which also keeps faceKnight from
		// turning it mid-attack.
		if (startFight && !waiting && !defending && !isAttacking && !dead && fireCooldownCounter < 0f)
		{
			switch(attackRange.name){
			case "AttackRange1":
				animator.SetTrigger("Attack");
				break;
			case "AttackRange2":
				animator.SetTrigger("AttackDiag");
				break;
			case "AttackRange3":
				animator.SetTrigger("AttackUp");
				break;
			}
			isAttacking = true;
			fireCooldownCounter = fireCooldown;
		}
	}
	
	public void defend (GameObject attackRange)
	{
		// Only "AttackRange1" raises the guard. Guarding also halts the walk and fades the move
		// loop.
		if (startFight && !waiting && !defending && defendCounter < 0f && !dead && attackRange.name == "AttackRange1")
		{
			animator.SetBool("Absorb", true);
			root.GetComponent<SFXManager>().playSound("SamuraiOni_Absorb", gameObject, true);
			defendCounter = defendDuration;
			defending = true;
			animator.SetBool("Move", false);
			root.GetComponent<SFXManager>().setSFXVol("SamuraiOni_Move", 0, 0.5f);
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}

	float checkKnightDistance()
	{
		// Only horizontal distance counts, so the knight's height never affects stopping.
		return Mathf.Abs(this.transform.position.x - GryphonKnight.GryphonKnight.instance.transform.position.x);
	}

	void faceKnight()
	{
		// facingRight records the last flip, so the scale is negated only when the knight has
		// crossed sides. No flip happens while attacking or dead.
		if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight && !isAttacking && !dead)
		{
			var scale = transform.localScale;
			scale.x = -scale.x;
			transform.localScale = scale;
			facingRight = true;
		}
		else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight && !isAttacking && !dead)
		{
			var scale = transform.localScale;
			scale.x = -scale.x;
			transform.localScale = scale;
			facingRight = false;
		}
	}

	void OnDeath ()
	{
		dead = true;
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		// The death sound needs a visible renderer, but both looping sounds are faded whether or
		// not it is visible.
		if(GetComponent<Renderer>().isVisible )
		{
			root.GetComponent<SFXManager>().playSound("SamuraiOni_Death", gameObject);
		}
		root.GetComponent<SFXManager>().setSFXVol("SamuraiOni_Move", 0, 0.5f);
		root.GetComponent<SFXManager>().setSFXVol("SamuraiOni_Absorb", 0, 0.5f);
	}

	void OnAttackAnimationEnd()
	{
		isAttacking = false;
	}

	void OnEnterAnimationEnd()
	{
		waiting = false;
		transform.Find("SamuraiArm").GetComponent<SpriteRenderer>().enabled = true;
	}

	void OnAttackUpEvent()
	{
		var newShot = Instantiate(upProjectile, shotPivot.transform.position, upProjectile.transform.rotation);
		// The shot copies the enemy's scale so it is mirrored to match the facing. setFather is
		// sent without requiring a receiver, and the shot is parented under Root.
		newShot.transform.localScale = transform.localScale;
		newShot.SendMessage("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
		newShot.transform.parent = root.transform;
		root.GetComponent<SFXManager>().playSound("SamuraiOni_Shoot", gameObject);
	}

	void OnAttackFrontEvent()
	{
		var newShot = Instantiate(frontProjectile, shotPivot.transform.position, frontProjectile.transform.rotation);
		newShot.transform.localScale = transform.localScale;
		newShot.SendMessage("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
		newShot.transform.parent = root.transform;
		root.GetComponent<SFXManager>().playSound("SamuraiOni_Shoot", gameObject);
	}

	void OnAttackDiagEvent()
	{
		var newShot = Instantiate(diagonalProjectile, shotPivot.transform.position, diagonalProjectile.transform.rotation);
		newShot.transform.localScale = transform.localScale;
		newShot.SendMessage("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
		newShot.transform.parent = root.transform;
		root.GetComponent<SFXManager>().playSound("SamuraiOni_Shoot", gameObject);
	}
}
