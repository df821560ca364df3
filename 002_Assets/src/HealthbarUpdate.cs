/*
 * Each frame moves this object to the main camera's screen point for another object's local
 * position, shifted down by the screen height read at creation, and logs the result.
 */
using UnityEngine;

public class HealthbarUpdate : MonoBehaviour
{
	public GameObject parentGameObject;
	
	private int screenHeight = Screen.height;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		Transform target = gameObject.transform;
		Transform parent = parentGameObject.transform;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(parent.localPosition);
		screenPos.y -= screenHeight;
		Logging.Logger.Info<UILog>(UILog.HUD_PORT_SCRIPTS, "screenPos " + screenPos);
		target.localPosition = screenPos;
	}
}
