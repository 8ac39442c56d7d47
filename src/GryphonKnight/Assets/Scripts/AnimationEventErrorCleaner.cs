using UnityEngine;
using MelteLor;

/// <summary>
/// Defines the animation event error cleaner
/// </summary>
public class AnimationEventErrorCleaner : MonoBehaviour 
{
	// Returns to idle animation
	void OnReturnToIdle()
	{}
	// Starts idle loop
	void OnIdleAnimationStart()
	{}
	// SFX for wing flap
	void OnWingFlapAnimationEvent()
	{}
	// Returns to idle after shooting left
	void OnShootLeftAnimationEnd()
	{}
	// Returns to idle after shooting right
	void OnShootRightAnimationEnd()
	{}
	// Plays shoot SFX
	void OnShootAnimationEvent()
	{}
	// Returns to idle after being hit
	void OnHitAnimationEnd()
	{}
}
