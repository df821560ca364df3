using UnityEngine;
using System.Collections.Generic;
using Logging;

/* 
 * When triggered objects can be set to active, handy for having them appear
 * for example when a gate opens.
 */
public class ActivateTrigger : BaseTrigger
{
	public bool startInactive;
	public List<GameObject> gameObjectsToActivate = new List<GameObject>();

	public List<GameObject> m_gameObjectsToDeactivate = new List<GameObject>();

	/// <summary>
	/// Called by name as a uLink RPC, so renaming it breaks senders. Activation runs before
	/// deactivation, so an object in both lists ends inactive.
	/// </summary>
	[RPC]
	void SetObjectsActive()
	{
		foreach(GameObject gameObject in gameObjectsToActivate)
		{
			// Unity's overloaded == also catches destroyed objects, so a missing entry is logged
			// and skipped rather than aborting the rest.
			if(gameObject == null)
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "Game Object is null in gameObjectsToActivate", this );
				continue;
			}

			gameObject.SetActive(true);
		}

		foreach( GameObject gameObject in m_gameObjectsToDeactivate )
		{
			if( gameObject == null )
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "Game Object is null in m_gameObjectsToDeactivate", this );
				continue;
			}

			gameObject.SetActive( false );
		}
	}
}
