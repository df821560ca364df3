/*
 * Rotates the object every frame by rotationSpeed degrees per second about each local axis.
 */
using UnityEngine;

public class RotateAdd : MonoBehaviour {

    public Vector3 rotationSpeed = new Vector3(0, 10, 0);


    void Start() 
    {

    }

    void Update() 
    {
        transform.Rotate(Time.deltaTime * rotationSpeed.x, Time.deltaTime * rotationSpeed.y, Time.deltaTime * rotationSpeed.z);
    }

}
