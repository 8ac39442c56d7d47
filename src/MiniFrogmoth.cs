/*
 * Drives a small hopping enemy. Once its renderer has been seen, it counts down timeToJump and
 * starts a jump animation, and the OnJumpStartAnimationEnd event begins the airborne arc. A floor
 * trigger ends the arc and resets the timer. While not jumping it flips its x scale to face the
 * player. A mid-jump touch on the player, while tagged "Enemy", registers it with FrogPivot so it
 * sticks until expelFrog releases it; OnDeath disables the script and broadcasts MiniFrogmothDeath
 * to Root.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;
using System;

namespace Enemy
{
	public class MiniFrogmoth : MonoBehaviour {

		/// <summary>
		/// Speeds are per second; fallingSpeed is how fast vertical speed drops mid-jump, so
		/// jumpSpeed 1 with fallingSpeed 1 reaches the apex after one second.
		/// </summary>
		public float timeToJump = 2, horizontalSpeed = 1, fallingSpeed = 1, deathFallingSpeed = 2, jumpSpeed = 1;

		public bool onGround, jumpOffScreen;

		float currentVerticalSpeed, currentHorizontalSpeed;

		float timeToJumpCounter; 

		/// <summary>
		/// canJump is cleared in jump() but jumping is only set by the animation event, so during
		/// the jump wind-up neither the countdown nor the arc runs.
		/// </summary>
		bool jumping, grabing, dead, canJump = true;

		bool facingRight = false;

		private FrogPivot frogPoints;

		GameObject root;

		Vector3 oldOrientation;

		// Use this for initialization
		void Start () {
			root = GameObject.Find("Root");
			currentVerticalSpeed = jumpSpeed;
			timeToJumpCounter = timeToJump;
			frogPoints = GameObject.Find("FrogPivot").transform.GetComponent<FrogPivot>();
			// The spread is a quarter either way, so horizontalSpeed 1 gives a value between 0.75
			// and 1.25.
			currentHorizontalSpeed = horizontalSpeed + UnityEngine.Random.Range(-(horizontalSpeed/4f), (horizontalSpeed/4f));
		}
		
		// Update is called once per frame
		void Update () {

			if(GetComponent<Renderer>().isVisible)
			{
				// This latch is never reset, so the frog keeps hopping after it leaves view.
				jumpOffScreen = true;
			}

			if(!grabing)
			{
				if(jumpOffScreen && !jumping && canJump && !dead)
				{
					timeToJumpCounter -= Time.deltaTime;
					if(timeToJumpCounter <= 0)
					{
						jump();
					}
				}

				if(jumping)
				{
					currentVerticalSpeed -= (fallingSpeed * Time.deltaTime);
					// The sign follows the x scale: with positive scale it moves left, and after a
					// flip it moves right.
					GetComponent<Rigidbody2D>().velocity = new Vector2(-currentHorizontalSpeed * transform.localScale.x, currentVerticalSpeed);

					// Landing is only accepted once Falling is set, so a floor contact while still
					// rising is ignored.
					if(currentVerticalSpeed <= 0)
					{
						transform.GetComponent<Animator>().SetBool("Falling", true);
					}
				}
				else
				{
					if(GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight && !dead)
					{
						Vector3 temp = transform.localScale;
						temp.x = (-temp.x);
						transform.localScale = temp;
						facingRight = true;
					}
					else if(GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight && !dead)
					{
						Vector3 temp = transform.localScale;
						temp.x = (-temp.x);
						transform.localScale = temp;
						facingRight = false;
					}
				}
			}
			else
			{
				// Without the Enemy tag the grab check in OnTriggerEnter2D stays false while
				// already attached.
				if(tag == "Enemy"){
					tag = "Untagged";
				}
			}
		}


		void OnTriggerEnter2D(Collider2D other)
		{
			if(other == null)
			{
				return;
			}
			bool hitPlayer = false;

			bool isPlayer = TagManager.IsPlayer(other.tag);

			if(isPlayer)
				hitPlayer = (other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>() != null);

			if(other != null && other.tag == "Floor" && jumping)
			{
				
				if(transform.GetComponent<Animator>().GetBool("Falling") || dead)
				{
					if(GetComponent<Renderer>().isVisible && dead)
					{
						root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling01", gameObject);
					}
					GetComponent<Animator>().SetBool("ReachGround", true);
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
					if(!dead)
					{
						tag = "Enemy";
					}
					jumping = false;
					canJump = true;
					onGround = true;
					timeToJumpCounter = timeToJump;
					currentVerticalSpeed = jumpSpeed;
					currentHorizontalSpeed = horizontalSpeed + UnityEngine.Random.Range(-(horizontalSpeed/4f), (horizontalSpeed/4f));
				}
			}
			// If addFrog returns false the frog simply continues its jump.
			if(other != null & isPlayer && hitPlayer && tag == "Enemy" && jumping)
			{
				// Scale is saved before attaching so expelFrog can restore the facing.
				oldOrientation = transform.localScale;
				if(frogPoints.addFrog(this.gameObject))
				{
					root.GetComponent<SFXManager>().playSound("FrogmothSpawn_Stick", gameObject);
					GetComponent<Animator>().SetBool("Grab", true);
					grabing = true;
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
					GetComponent<Collider2D>().enabled = false;
				}
			}
		}

		void jump()
		{
			if(GetComponent<Renderer>().isVisible)
			{
				root.GetComponent<SFXManager>().playSound("FrogmothSpawn_Jump", gameObject);
			}
			transform.GetComponent<Animator>().SetTrigger("Jump");
			transform.GetComponent<Animator>().SetBool("Falling", false);
			canJump = false;
			onGround = false;
		}

		void OnJumpStartAnimationEnd()
		{
			jumping = true;
			transform.GetComponent<Animator>().SetBool("ReachGround", false);
		}

		void OnDeath()
		{
			dead = true;
			if(jumping)
			{
				GetComponent<Rigidbody2D>().velocity = new Vector2(0, -deathFallingSpeed);
			}
			else
			{
				GetComponent<Animator>().SetBool("ReachGround", true);
			}
			// Update no longer runs, so a falling corpse keeps the single downward velocity set
			// above.
			enabled = false;
			Vector3 temp = transform.position;
			temp.z = 2.5f;
			transform.position = temp;
			if(GetComponent<Renderer>().isVisible)
			{
				root.GetComponent<SFXManager>().playSound("FrogmothSpawn_Death", gameObject);
			}
			root.BroadcastMessage("MiniFrogmothDeath");
		}

		public void expelFrog()
		{
			// Vertical speed is left as it was at grab time, so the restarted arc resumes from
			// that value until a floor contact.
			transform.parent = root.transform;
			transform.rotation = root.transform.rotation;
			transform.localScale = oldOrientation;
			GetComponent<Animator>().SetBool("Grab", false);
			root.GetComponent<SFXManager>().playSound("FrogmothSpawn_Jump", gameObject);
			grabing = false;
			jumping = true;
			transform.GetComponent<Animator>().SetBool("ReachGround", false);
			GetComponent<Collider2D>().enabled = true;
		}
	}
}
