using UnityEngine;

/// <summary>
/// Plays an effect prefab that carries a timeline, through the pooled VisualEffect; FreeByOptions
/// says when the effect goes back to the pool.
/// </summary>
public static class TimelineVisualEffect
{
	public enum FreeByOptions
	{
		/// <summary>Freed like any effect, once it stops.</summary>
		AlwaysFree,
	}

	public static VisualEffect Play(GameObject prefab, Vector3 pos, Quaternion rot, FreeByOptions freeBy, GameObject owner = null, GameObject source = null, Transform target = null)
	{
		return VisualEffect.Play(prefab, pos, rot, 0u, owner, source, target);
	}

	public static VisualEffect Play(GameObject prefab, GameObject owner, GameObject source, FreeByOptions freeBy, float scale = 1f, Transform target = null)
	{
		return VisualEffect.Play(prefab, owner, source, 0u, scale, target);
	}
}
