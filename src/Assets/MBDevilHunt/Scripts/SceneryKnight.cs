using UnityEngine;
using MelteLor;

public class SceneryKnight : MonoBehaviour {

	public GameObject swordFX;
	public GameObject dummy;
	public float maxTimeAttacking=5f;
	public float timeWithoutAttack=2f;
	public bool engaged=true;
	public bool credits;
	private float attackingTimeCounter;
	private float timeToReach;
	private Vector2 currentVelocity;
	private Vector2 destination;
	private bool moving;

	private GameObject root;
	
	// Use this for initialization
	void Start () {
		root=GameObject.Find("Root");

		attackingTimeCounter=Random.Range (1f,maxTimeAttacking);
		this.transform.GetComponent<Animator>().SetBool("Engaged",true);
	}
	
	// Update is called once per frame
	void Update () {
		if (!moving && engaged) {
			attackingTimeCounter-=Time.deltaTime;

			//activates or deactivates the Engaged bool accordingly
			if(attackingTimeCounter<0){
				this.transform.GetComponent<Animator>().SetBool("Engaged",false);
			}

			//when the time without attacking is over, the knight goes back to attack again
			if(attackingTimeCounter<-timeWithoutAttack){
				attackingTimeCounter=Random.Range (1f,maxTimeAttacking);
				this.transform.GetComponent<Animator>().SetBool("Engaged",true);
			}

		} else {
			//if the knight has reached the desired position, then it stops trying to walk
			if(timeToReach<=0 && moving){
				this.transform.position=new Vector3(destination.x,destination.y,this.transform.position.z);
				
				this.transform.GetComponent<Animator>().SetBool("Walk",false);
				
				moving=false;

				return;
			}

			//else, if the knight has to move, then just do it following the velocity vector
			if(moving){
				timeToReach-=Time.deltaTime;
				this.transform.Translate(currentVelocity*Time.deltaTime);
			}
		}
		
	}

	//moves the knight to the desired position in the given time
	public void moveToPosition(Vector2 position, float time){
		destination=position;
		
		currentVelocity=(position-(Vector2)this.transform.position)/time;
		
		moving=true;
		this.transform.GetComponent<Animator>().SetBool("Engaged",false);
		this.transform.GetComponent<Animator>().SetBool("Walk",true);
		timeToReach=time;
	}
	

	public void OnSwordSlashAnimationEvent(){
		if(dummy!=null){
			dummy.GetComponent<Animator>().SetTrigger("Hit");
		}
		
		if(swordFX!=null){
			GameObject g=(GameObject)GameObject.Instantiate(swordFX,this.transform.Find("SwordFXPivot").position,this.transform.rotation);
			g.layer=this.gameObject.layer;
			g.transform.localScale=this.transform.localScale;
		}

		if(this.GetComponent<Renderer>().isVisible && !this.credits){
			root.GetComponent<SFXManager>().playSound("Knights_Attack",this.gameObject);

		}
	}
}
