/*
 * Holds serializable settings for the three phases of a flying pattern (flying in, flying
 * vertically and flying out) and an enum naming those phases.
 */
using System;
using UnityEngine;

[Serializable]
public struct TwoWayFlyInData
{
	public bool FollowCamera;
	public float DelayToStartFlying;
	public float Speed;
	public float TargetDistanceFromScreenBound;
}

[Serializable]
public struct TwoWayFlyOutData
{
	public bool FollowCamera;
	public float DelayToStartFlying;
	public float Speed;
}

/// <summary>
/// One state per phase, each paired with one of the data structs.
/// </summary>
public enum TwoWayFlyPatternState
{
	FlyIn,
	FlyVertical,
	FlyOut
}

[Serializable]
public struct TwoWayFlyVerticalData
{
	public bool FollowCamera;
	public bool AimAtKnight;
	public bool FlyUp;
	public float DelayToStartFlying;
	public float Speed;
	public float TargetDistance;
}
