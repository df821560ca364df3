/*
 * Holds a downTime value set in the inspector. Start does nothing.
 */
using UnityEngine;

public class AutoRestoreComponent : MonoBehaviour
{
    private void Start()
    {
    }

    public float downTime;
}
