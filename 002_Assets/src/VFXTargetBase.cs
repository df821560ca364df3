/*
 * Lets spawning code assign any effect's target through one write-only property.
 */
using UnityEngine;

public abstract class VFXTargetBase : MonoBehaviour
{
    public abstract Transform Target { set; }
}
