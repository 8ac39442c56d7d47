/*
 * Relays animation events for a boss actor. Start caches the scene "Root" object, its SFXManager
 * and the sibling Enemy.DoragoMurasaki component. The handlers then set animator parameters, play
 * named sounds, spawn a sickle, or forward to methods on that sibling component. Start must have
 * run before any handler that reads these cached references fires. A handler that only touches the
 * Animator looks it up again on every call.
 */
using MelteLor;
using UnityEngine;

public class DoragoMurasakiActor : MonoBehaviour
{
	public GameObject emperorSickle;
	[SerializeField]
	Transform _sicklePivot;

	GameObject root;
	SFXManager _sceneSfxManager;
	Enemy.DoragoMurasaki _ninja;

	void Start()
	{
		root = GameObject.Find ("Root");
		_sceneSfxManager = root.GetComponent<SFXManager>();
		_ninja = GetComponent<Enemy.DoragoMurasaki>();
	}

	void Update()
	{
	}

	void startSepuku()
	{
		GetComponent<Animator>().SetBool("sepuku",true);
	}

	void sepukuStartSFX()
	{
		_sceneSfxManager.playSound("Dorago_SepukuStart", gameObject);
	}

	void stopSepuku()
	{
		_sceneSfxManager.playSound("Dorago_SepukuStop", gameObject);
		GetComponent<Animator>().SetBool("sepuku", false);
	}

	void giveWeapon()
	{
		// This sound goes through the manager on Root's "GlobalSFX" child, not the cached scene
		// manager, so the child lookup is repeated on every call.
		root.transform.Find ("GlobalSFX").GetComponent<SFXManager>().playSound("GiveWeaponTeleport", gameObject);
		GetComponent<Animator>().SetTrigger("giveWeapon");
	}

	void shootReleaseEmperor()
	{
		GetComponent<Animator>().SetTrigger("shootCutscene");
	}

	void throwScytheCutscene()
	{
		_sceneSfxManager.playSound("Dorago_ThrowScythe", gameObject);
		// The sickle spawns at the pivot with no rotation. With DontRequireReceiver, a prefab that
		// has no setFather handler raises no error. The sickle is then parented under Root.
		var sickle = Instantiate(emperorSickle,_sicklePivot.transform.position,Quaternion.identity);
		sickle.SendMessage("setFather",gameObject,SendMessageOptions.DontRequireReceiver);
		sickle.transform.parent = root.transform;
	}

	void shurikenReached()
	{
		GetComponent<Animator>().SetTrigger("PickShuriken");
	}

	void getUp()
	{
		GetComponent<Animator>().SetTrigger("getUp");
	}

	public void AnimatorThrowSickle ()
	{
		this._ninja.ThrowSickle();
	}

	public void AnimatorSickleCatch ()
	{
		this._ninja.CatchSickle();
	}

	public void AnimatorShootCannon (AnimationEvent animationEvent)
	{
		// When clips are blended, each clip can fire its own event, so events from a clip with
		// blend weight under 0.5 are ignored. In a 0.3/0.7 crossfade, only the 0.7 clip's event
		// shoots.
		if (animationEvent.animatorClipInfo.weight < 0.5f)
		{
			return;
		}
		this._ninja.ShootCannonAtCurrentTargetPosition();
	}

	public void AnimatorDashWarmupEnded ()
	{
		this._ninja.DoDashToKnight();
	}

	public void AnimatorDefeatedGotUp()
	{
		this._ninja.DoWalkToCutscenePosition();
	}

	public void AnimatorJumpStarted ()
	{
		this._ninja.DoJump();
	}

	public void AnimatorPlaySfx (string sfxName)
	{
		this._sceneSfxManager.playSound(sfxName, gameObject);
	}
}
