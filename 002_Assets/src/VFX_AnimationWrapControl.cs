/*
 * Applies an inspector-chosen wrap mode to the legacy Animation component and sets the speed of
 * every animation state, once in Start.
 */
using UnityEngine;

public class VFX_AnimationWrapControl : MonoBehaviour
{
	public enum wrapModeList
	{
		Default,
		Loop,
		PingPong,
		Once,
		ClampForever
	}

	public wrapModeList wrapMode;
	/// <summary>
	/// Scales the playback rate: 2 plays each state twice as fast, and a negative value plays it
	/// backwards.
	/// </summary>
	public float animationSpeed = 1f;

	// Use this for initialization
	void Start()
	{
		if (wrapMode == wrapModeList.Default)
			transform.animation.wrapMode = WrapMode.Default;
		if (wrapMode == wrapModeList.Loop)
			transform.animation.wrapMode = WrapMode.Loop;
		if (wrapMode == wrapModeList.PingPong)
			transform.animation.wrapMode = WrapMode.PingPong;
		if (wrapMode == wrapModeList.Once)
			transform.animation.wrapMode = WrapMode.Once;
		if (wrapMode == wrapModeList.ClampForever)
			transform.animation.wrapMode = WrapMode.ClampForever;

		SetAnimSpeed(animationSpeed);
	}

	private void SetAnimSpeed(float speed)
	{
		var anim = animation;

		foreach (AnimationState state in anim)
		{
			state.speed = speed;
		}
	}
}
