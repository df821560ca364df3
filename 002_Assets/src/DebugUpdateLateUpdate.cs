/*
 * Draws a 10-unit forward debug line in yellow during Update and in red during LateUpdate, so the
 * two lines differ when the transform moves between the two calls.
 */
using UnityEngine;

public class DebugUpdateLateUpdate : MonoBehaviour {
  void Update() {
    Vector3 start = transform.position;
    Vector3 end = transform.position + transform.forward*10;
    Debug.DrawLine(start, end, Color.yellow);
  }
  
  void LateUpdate() {
    Vector3 start = transform.position;
    Vector3 end = transform.position + transform.forward*10;
    Debug.DrawLine(start, end, Color.red);
  }  
}
