/*
 * Empty component; its attribute makes Unity add a Camera wherever it is attached.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OverviewCamera : MonoBehaviour 
{
	
}
