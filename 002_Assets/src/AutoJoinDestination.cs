/*
 * An empty marker component whose attribute makes Unity attach a BoxCollider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class AutoJoinDestination : MonoBehaviour
{
}
