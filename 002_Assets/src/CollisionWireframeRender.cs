using UnityEngine;

/// <summary>
/// Put on each collider's object by CollisionWireframeManager while collision rendering is on, and
/// destroyed when it is turned off. It marks the object as drawn; nothing is rendered here.
/// </summary>
public class CollisionWireframeRender : MonoBehaviour
{
}
