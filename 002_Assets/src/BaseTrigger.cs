/*
 * Base for objective-driven triggers. Start subscribes Callback to the objective once the network
 * user is ready. Callback checks the one-shot flag and ObjectiveTarget before calling the virtual
 * Trigger. OnDestroy removes the subscription and, on the server, the buffered RPCs.
 */
using UnityEngine;
using uLink;
using WelreLia;
using Logging;

[AddComponentMenu("")] // Force dynamic addition to a gameobject
public class BaseTrigger : uLink.MonoBehaviour
{
	public enum Environment
	{
		Server,
		Client,
	}
	
	public Environment environment;
	[Objective]
	public int objective;
	public bool IsOneShotTrigger = true;
	public int ObjectiveTarget = 1;
	
	/// <summary>
	/// Stays -1 until the first firing, so any larger value marks a one-shot trigger as spent.
	/// </summary>
	private float lastTriggerTime = -1;  // time that last trigger was fired

	public virtual void Start()
	{
		if (!objective.IsUidValid())
		{
			return;
		}
		
		// Only Client triggers subscribe here; a Server trigger with a valid objective registers
		// no listener in this class.
		if (environment == Environment.Client)
		{
			NetworkUserSingleton.OnNetworkUserReady += (NetworkUserClient netUser) =>
			{
				RegisterListeners();
			};	
		}

	}
	
	void RegisterListeners()
	{
		Objectives.RegisterListener(objective, new ObjectiveChangedCallback(Callback), ObjectiveTarget );
	}
	
	public virtual void OnDestroy()
	{
		if (objective.IsUidValid())
		{
			Objectives.DeRegisterListener(objective, new ObjectiveChangedCallback(Callback));
		}
		
		if (uLink.Network.isServer && networkView)
		{
			networkView.RemoveRPCs();
		}
	}
	
	public virtual void Callback(int objective, int value)
	{
		if (this == null) // weird unity rule, this will return false if "destroyed";
		{
			return;
		}

		if (IsOneShotTrigger && lastTriggerTime > -1.0f)
		{
			Logging.Logger.Info( GameLog.TRIGGERS, "Already fired and one-shot!" );
			return;
		}
		
		// With ObjectiveTarget 1, a value of 0 is ignored and any value of 1 or more fires
		// Trigger.
		if (value < ObjectiveTarget)
		{
			return;
		}
		
		Trigger();
		
		lastTriggerTime = Time.time;
	}
	
	public virtual void Trigger() 
	{
	}
}
