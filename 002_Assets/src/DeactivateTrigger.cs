using UnityEngine;
using System.Collections.Generic;
using Logging;

/* 
 * Used for objects that need to be turned off but the object
 * isn't unique (eg. not controlled by a different script like SpawnPointGroup)
 */
public class DeactivateTrigger : BaseTrigger
{
	public List<GameObject> gameObjectsToDeactivate = new List<GameObject>();

	public List<GameObject> m_gameObjectsToActivate = new List<GameObject>();

	/// <summary>
	/// Deactivation runs before activation, so an object in both lists ends active.
	/// </summary>
	[RPC]
	void SetObjectsInactive()
	{
		foreach(GameObject gameObject in gameObjectsToDeactivate)
		{
			if(gameObject == null)
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "Game Object is null in gameObjectsToDeactivate", this );
				continue;
			}

			gameObject.SetActive(false);
		}
		
		foreach(GameObject gameObject in m_gameObjectsToActivate)
		{
			if(gameObject == null)
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "Game Object is null in m_gameObjectsToActivate", this );
				continue;
			}

			gameObject.SetActive(true);
		}
	}
}
