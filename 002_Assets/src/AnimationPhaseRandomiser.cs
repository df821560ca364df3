/*
 * Starts each legacy animation state at a random point in its cycle.
 */
using UnityEngine;

public class AnimationPhaseRandomiser : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		foreach(AnimationState state in animation)
		{
			state.normalizedTime = UnityEngine.Random.Range(0f, 1f);
		}
	}
}
