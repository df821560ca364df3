// A marker that indicates which user volume category an audio source belongs to.
using UnityEngine;

/// <summary>
/// A plain tag component that stores a category and has no behaviour of its own.
/// </summary>
[AddComponentMenu("Fabric/Mixing/UserVolumeCategoryMarker")]
public class UserVolumeCategoryMarker : MonoBehaviour
{
	public EUserVolumeCategory category;
}
