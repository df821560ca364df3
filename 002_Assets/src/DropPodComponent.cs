/*
 * Each time the component is enabled, and if a prefab is assigned, plays the drop pod timeline
 * effect at this object's position and rotation; the knockback and radius values are inspector
 * fields.
 */
using UnityEngine;

public class DropPodComponent : uLink.MonoBehaviour
{
	public GameObject dropPodTimelinePrefab;

	private GameObject dropPod;

	public float knockbackAmount = 500f;

	public float knockbackAngle = 30f;

	public float impactRadius = 5f;

	public BuildingSpawnerComponent Owner
	{
		get;
		set;
	}

	private void OnEnable()
	{
		if (dropPodTimelinePrefab)
		{
			TimelineVisualEffect.Play(this.dropPodTimelinePrefab, base.transform.position, base.transform.rotation, TimelineVisualEffect.FreeByOptions.AlwaysFree, null, null, null);
		}
	}
}
