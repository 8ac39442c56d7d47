/*
 * Plays the elephant's sounds through the SFXManager on Root in reply to animation events and to
 * messages such as OnDeathActor and OnChargeLoopSFXEnd from WarElephant. One-shot sounds play only
 * while the renderer is visible.
 */
using UnityEngine;
using MelteLor;

public class WarElephantActor : MonoBehaviour
{
	GameObject root;
	/// <summary>
	/// Rearms the stampede loop: the first loop event of each charge starts it, and
	/// OnChargeLoopSFXEnd sets the flag again.
	/// </summary>
	bool chargeSFXOnce = true;

	void Start()
	{
		root = GameObject.Find ("Root");
	}

	void Update()
	{
	}

	void OnDeathActor()
	{
		if (this.GetComponent<Renderer>().isVisible)
		root.GetComponent<SFXManager>().playSound ("WarElephant_Death", this.gameObject);
	}

	void OnAttackAnimationSFX()
	{
		if (this.GetComponent<Renderer>().isVisible)
		root.GetComponent<SFXManager>().playSound ("WarElephant_Attack", this.gameObject);
	}

	void OnPrepareChargeAnimationSFX()
	{
		if (this.GetComponent<Renderer>().isVisible)
		root.GetComponent<SFXManager>().playSound ("WarElephant_Scuff", this.gameObject);
	}

	void OnChargeAnimationLoopSFX()
	{
		if (chargeSFXOnce) {
			root.GetComponent<SFXManager>().stopSFX("WarElephant_Stampede", this.gameObject);
			root.GetComponent<SFXManager>().playSound ("WarElephant_Stampede", this.gameObject, true);
			root.GetComponent<SFXManager>().setSFXVol ("WarElephant_Stampede", 100, 0.1f);
			chargeSFXOnce = false;
		}
	}

	void OnChargeLoopSFXEnd()
	{
		// Fades the loop out over 1 instead of stopping it outright.
		root.GetComponent<SFXManager>().setSFXVol ("WarElephant_Stampede", 0, 1f);
		chargeSFXOnce = true;
	}

	void OnHitByLanceAnimationSFX()
	{
		if (this.GetComponent<Renderer>().isVisible)
		root.GetComponent<SFXManager>().playSound ("WarElephant_Hurt", this.gameObject);
	}
}
