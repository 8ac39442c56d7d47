/*
 * Drives a ray built from three child sprites, Point, Body and Butt, that grows out from its
 * origin, steps through sprite stages, then shrinks back through them and destroys itself. The
 * spawner must call setFather before Start, because the facing and aiming read the father's scale.
 * Update shares currentIndex and timeSinceLastStage between a powered phase lasting duration
 * seconds and an unpowered phase that walks back to stage 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Enemy
{
	public class DeathRay : MonoBehaviour {

		/// <summary>
		/// One visual step: the tip sprite (also used, mirrored, for the butt), the stretched body
		/// sprite and its length in seconds.
		/// </summary>
		[System.Serializable]
		public class RayStage
		{
			public Sprite point;
			public Sprite body;
			public float duration;
		}

		public GameObject father;

		public float speed = 5; 
		public float duration = 2;
		public float maxSize;
		public float maxAngle = 40;
		public bool shouldAimKnight;

		public List<RayStage> stages = new List<RayStage>();

		private GameObject point;
		private GameObject body;
		private GameObject butt;

		private int currentIndex;
		float timeSinceLastStage;

		private bool powered = true;

		private float startDuration;

		public void setFather(GameObject father)
		{
			this.father = father;
			transform.localScale = new Vector3(-1 * father.transform.localScale.x,1,1);
		}

		// Use this for initialization
		void Start () {
			startDuration = duration;
			point = transform.Find("Point").gameObject;
			body = transform.Find("Body").gameObject;
			butt = transform.Find("Butt").gameObject;
			point.GetComponent<SpriteRenderer>().sprite = stages[0].point;
			body.GetComponent<SpriteRenderer>().sprite = stages[0].body;
			butt.GetComponent<SpriteRenderer>().sprite = stages[0].point;
			butt.transform.localScale = new Vector3(-1,1,1);
			transform.position += new Vector3(0,0,0.1f);
			TryAimAtKnight();
		}

		void TryAimAtKnight()
		{
			if(!shouldAimKnight)
			{
				return;
			}
			Vector2 directionToKnight = (GryphonKnight.GryphonKnight.instance.transform.position - transform.position).normalized;
			Vector2 defaultDirection = new Vector2(-father.transform.localScale.x, 0).normalized;


			float angleToKnight = Vector2.Angle(defaultDirection, directionToKnight);

			if(angleToKnight > maxAngle)
				angleToKnight = maxAngle;

			// The cross product's z sign sets the turn direction, so with maxAngle 40 a knight 60
			// degrees below the default direction gives -40.
			if ((Vector3.Cross (defaultDirection, directionToKnight)).z < 0)
				angleToKnight = -angleToKnight;

			transform.rotation = Quaternion.Euler(0, 0, angleToKnight);
			if(father.GetComponent<Kitsune>() != null)
			{
				father.GetComponent<Kitsune>().shotPivot.transform.rotation = Quaternion.Euler(0, 0, angleToKnight);
			}

		}

		// Update is called once per frame
		void Update () {
			// Holds only before the first subtraction below, so startSFX normally fires on the
			// first frame.
			if(duration == startDuration)
			{
				SendMessage("startSFX",SendMessageOptions.DontRequireReceiver);
			}
			timeSinceLastStage += Time.deltaTime;
			duration -= Time.deltaTime;

			if(powered)
			{
				// Steps forward to the last stage, then the else branch steps back, so the ray
				// alternates between its last two stages: with three stages, 0, 1, 2, 1, 2.
				if(stages.Count > currentIndex + 1 && timeSinceLastStage >= stages[currentIndex].duration)
				{
					timeSinceLastStage = 0;
					currentIndex ++;
					changeStage(stages[currentIndex]);
				}
				else if(currentIndex > 0 && timeSinceLastStage >= stages[currentIndex].duration)
				{
					timeSinceLastStage = 0;
					currentIndex --;
					changeStage(stages[currentIndex]);
				}

				// A maxSize of 0 means unlimited growth.
				if(maxSize == 0 || maxSize > body.transform.localScale.x * stages[currentIndex].body.bounds.size.x + stages[currentIndex].point.bounds.size.x )
				{
					// The tip moves at speed and the body centre at half speed, so scaling the
					// body by twice the gap over its sprite width keeps it spanning from origin to
					// tip.
					point.transform.localPosition += new Vector3(speed * Time.deltaTime, 0,0);
					body.transform.localPosition += new Vector3((speed/2) * Time.deltaTime, 0,0);
					body.transform.localScale = new Vector3(Mathf.Abs(point.transform.localPosition.x - body.transform.localPosition.x) * 2 / stages[currentIndex].body.bounds.size.x,1,1);
				}
				else
				{
					point.transform.localPosition = new Vector3(maxSize,0,0);
					body.transform.localPosition = new Vector3(maxSize/2,0,0);
					body.transform.localScale = new Vector3(Mathf.Abs(point.transform.localPosition.x - body.transform.localPosition.x) * 2 / stages[currentIndex].body.bounds.size.x,1,1);
				}

				if(duration <= 0)
				{
					powered = false;
					SendMessage("stopSFX",SendMessageOptions.DontRequireReceiver);
					timeSinceLastStage = 0;
				}
			}
			else
			{
				// Every child needs a Collider2D here.
				foreach( Transform part in transform)
				{
					part.GetComponent<Collider2D>().enabled = false;
				}

				if(currentIndex >0 && timeSinceLastStage >= stages[currentIndex].duration)
				{
					timeSinceLastStage = 0;
					// Scales by the ratio of sprite widths so the body keeps its length when the
					// earlier sprite is swapped in.
					body.transform.localScale = new Vector3(body.transform.localScale.x * (stages[currentIndex].body.bounds.size.x / stages[currentIndex - 1].body.bounds.size.x),1,1);
					currentIndex --;
					changeStage(stages[currentIndex]);
				}
				else if(timeSinceLastStage >= stages[currentIndex].duration)
				{
					Destroy(this.gameObject);
				}
			}

		}

		void changeStage(RayStage stage)
		{
			point.GetComponent<SpriteRenderer>().sprite = stage.point;
			butt.GetComponent<SpriteRenderer>().sprite = stage.point;
			body.GetComponent<SpriteRenderer>().sprite = stage.body;
		}
	}
}
