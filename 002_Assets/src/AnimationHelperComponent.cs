/*
 * Gives a PlayAnimation method that plays the attached Animation's default clip.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationHelperComponent : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void PlayAnimation()
	{
		base.animation.Play();
	}
}
