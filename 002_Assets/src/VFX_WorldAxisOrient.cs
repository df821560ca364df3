/*
 * Each late update, aims the object along its parent's forward with the chosen world components
 * removed, using the locked axes as up. Without a parent it logs an error.
 */
using UnityEngine;

public class VFX_WorldAxisOrient : MonoBehaviour
{
    public bool lockX;
    public bool lockY = true;
    public bool lockZ;

    void LateUpdate()
    {
        if (transform.parent == null) {
            Debug.LogError("VFX_WorldAxisOrient cannot find a parent for " + gameObject.name);
            return;
        }

        Vector3 worldForward = transform.parent.forward;
        if (lockX) worldForward.x = 0;
        if (lockY) worldForward.y = 0;
        if (lockZ) worldForward.z = 0;

        // With only y locked, this is world up.
        Vector3 up = new Vector3(lockX ? 1 : 0, lockY ? 1 : 0, lockZ ? 1 : 0);
        transform.rotation = Quaternion.LookRotation(worldForward, up);
    }
}
