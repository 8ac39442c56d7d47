/*
 * Moves one stone through two phases, started by riseDragonStones. After delay it rises at upSpeed
 * until its Renderer stops being visible. Unless onlyUp is set, it then jumps to
 * toShadowStartingPosition and, after delayToShadow, glides over toShadowTime seconds to the
 * current boss position plus shadowOffset. On landing it sends stoneArrived to its parent, plays a
 * sound, broadcasts OnBlink unless noBlink is set, and shakes the camera if one is assigned.
 */
using UnityEngine;

public class DragonStone : MonoBehaviour {

	public float delay;
	public float delayToShadow;
	public float upSpeed;
	public float toShadowTime;
	public Vector3 toShadowStartingPosition;
	public Vector3 shadowOffset;
	public GameObject shadow;
	public bool onlyUp;
	public bool noBlink;
	public GameObject FX;
	public MainCameraBahavior mainCamera;

	private bool FXOnce = true; 
	private bool rise = false;
	private bool toKnight = false;
	private Vector2 currentSpeed;
	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update() 
	{
		if(toKnight)
		{
			delayToShadow -= Time.deltaTime;
			if(delayToShadow <= 0)
			{
				transform.Translate(currentSpeed * Time.deltaTime);
				toShadowTime -= Time.deltaTime;
				if(toShadowTime <= 0)
				{
					toKnight = false;
					// Reads the boss position again and snaps to it, which removes drift left by
					// frame-sized steps or by the boss moving.
					transform.position = shadow.GetComponent<BossManager>().getCurrentBoss().transform.position + shadowOffset;
					transform.parent.SendMessage("stoneArrived" , SendMessageOptions.DontRequireReceiver);
					root.GetComponent<MelteLor.SFXManager>().playSound("RockDoor_OpenFinish" , gameObject);
					if(!noBlink)
					{
						root.BroadcastMessage("OnBlink" , new object[]{0.05f,0.02f, 0.02f,0.3f} );
					}
					if(mainCamera != null)
					{
						mainCamera.shake(0.2f, 1.2f , Players.Both);
					}
				}
			}
		}

		if(rise)
		{
			delay -= Time.deltaTime;
			if(delay <= 0)
			{
				if(FXOnce && !onlyUp)
				{
					// FXOnce limits this effect to the first frame after the delay. The tiny
					// negative z offset sets it just apart from the stone.
					Instantiate(FX, transform.position + new Vector3(0,0,-0.00001f), transform.rotation).gameObject.layer = 10;
					FXOnce = false;
				}

				transform.Translate(new Vector3(0,upSpeed) * Time.deltaTime);
				if(!GetComponent<Renderer>().isVisible)
				{
					rise = false;
					if(!onlyUp)
					{
						toKnight = true;
						gameObject.layer = 0;
						transform.position = toShadowStartingPosition;
						// The velocity is fixed from the boss position at this moment. Example: a
						// target 6 units away with toShadowTime 2 gives 3 units per second.
						currentSpeed = (shadow.GetComponent<BossManager>().getCurrentBoss().transform.position + shadowOffset - toShadowStartingPosition)/toShadowTime;
					}
				}
			}
		}
	}

	private void riseDragonStones()
	{
		rise = true;
	}
}
