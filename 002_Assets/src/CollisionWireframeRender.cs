using UnityEngine;

/// <summary>
/// Debug view: marks an object whose colliders are drawn as wireframes. CollisionWireframeManager
/// adds it to every object with a mesh or box collider and removes it again.
/// </summary>
public class CollisionWireframeRender : MonoBehaviour
{
}
