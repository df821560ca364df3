/*
 * Each late update, turns the object to face the target around the world vertical axis only.
 */
using UnityEngine;

public class LookAtAroundAxis : VFXTargetBase
{
    public Transform target;

    public override Transform Target
    {
        set { target = value; }
    }

    void LateUpdate() 
    {                
        if (target != null) 
        {
            Vector3 look = Quaternion.LookRotation(target.transform.position - transform.position).eulerAngles;
            // Zeroing pitch and roll keeps just the yaw.
            look.x = 0;
            look.z = 0;
            transform.rotation = Quaternion.Euler(look);
        }               
    }
}
