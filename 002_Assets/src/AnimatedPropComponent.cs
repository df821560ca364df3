/*
 * Desynchronises child Animation components at start, so copies of a prop don't move in step.
 */
using System;
using UnityEngine;

public class AnimatedPropComponent : MonoBehaviour
{
	public bool randomiseSpeed;

	private void Start()
	{
		Animation[] componentsInChildren = base.GetComponentsInChildren<Animation>();
		Animation[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			Animation animation = array[i];
			if (animation.clip != null)
			{
				// Each clip starts at a random point within its length; when enabled, its speed is
				// random between 0.3 and 1 times normal.
				animation[animation.clip.name].time = UnityEngine.Random.Range(0f, animation.clip.length);
				if (this.randomiseSpeed)
				{
					animation[animation.clip.name].speed = UnityEngine.Random.Range(0.3f, 1f);
				}
			}
		}
	}

	private void Update()
	{
	}
}
