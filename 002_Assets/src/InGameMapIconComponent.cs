/*
 * An empty marker component, listed in the editor's component menu.
 */
using UnityEngine;

[AddComponentMenu("In Game Map/In Game Map Icon Component")]
public class InGameMapIconComponent : MonoBehaviour
{
}
