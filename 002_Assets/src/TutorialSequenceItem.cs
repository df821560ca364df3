/*
 * A node in a tutorial graph that runs its trigger and action components and then starts its next
 * items. PlayerStarted and PlayerFinished pass the call to every component and add the item to, or
 * remove it from, the sequence's activeItems. In client-only sequences, Update drives the flow:
 * once all triggers are Complete it runs the actions once, and once all actions are Complete it
 * starts each next item and finishes itself. Start must run first, because it fills the component
 * arrays and the sequence reference.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Logging;

public class TutorialSequenceItem : MonoBehaviour
{
	bool actionsStarted = false;
	bool triggersComplete = false;
	bool actionsComplete = false;
	
	public TutorialSequenceItem[] nextItems;
	public int internalId { get; private set; }

	public TutorialComponent[] tutorialComponents { get; private set; }
	public TutorialTriggerComponent[] triggerComponents { get; private set; }
	TutorialActionComponent[] actionComponents;

	public bool InProgress { get; internal set; }
	
	private TutorialSequence _tutorialSequence;
	public TutorialSequence tutorialSequence
	{
		get
		{
			return _tutorialSequence;
		}
		
		set
		{
			_tutorialSequence = value;
		}
	}

	public void Start()
	{
		// create a calculated ID to avoid conflicts with tutorial instances
		tutorialSequence = GameObjectExtensions.GetComponentInParents<TutorialSequence>(gameObject, true);
		// The id hashes the object's own name followed by every name up the hierarchy, the object
		// itself included again, e.g. Step under Intro gives "StepStepIntro".
		string sectionPath = gameObject.name;
		
		Transform transform = gameObject.transform;
		while (transform != null)
		{
			sectionPath += transform.name;
			transform = transform.parent;
		}

		internalId = sectionPath.GetHashCode();
		// Components disabled at Start are left out of these arrays for good, even if they are
		// enabled later.
		triggerComponents = new List<TutorialTriggerComponent>(GetComponents<TutorialTriggerComponent>()).Where(a => a.enabled).ToArray();
		tutorialComponents = new List<TutorialComponent>(GetComponents<TutorialComponent>()).Where(a => a.enabled).ToArray();
		actionComponents = new List<TutorialActionComponent>(GetComponents<TutorialActionComponent>()).Where(a => a.enabled).ToArray();
	}

	// Called when the player has started this particular item
	public void PlayerStarted(GameObject playerId)
	{
		Logger.Debug(GameLog.TUTORIAL, "Player started "+this);
		foreach (TutorialComponent component in tutorialComponents)
		{
			if (component.enabled)
			{
				Logger.Debug(GameLog.TUTORIAL, "DEBUG: player started component " + this, this);
				component.PlayerStartedItem(playerId);
			}
		}

		// Reset so that a restarted item runs its actions again in Update.
		actionsStarted = false;
		InProgress = true;
		tutorialSequence.activeItems.Add(this);
	}

	public bool ActiveForPlayer(GameObject playerId)
	{
		// playerId is ignored, because the item keeps one shared InProgress flag rather than one
		// per player.
		return InProgress;
	}

	// Called when the player has completed this item
	public void PlayerFinished(GameObject playerId)
	{
		foreach (TutorialComponent component in tutorialComponents)
		{
			component.PlayerFinishedItem(playerId);
		}

		InProgress = false;
		tutorialSequence.activeItems.Remove(this);
	}

	public void DoActions(GameObject playerId)
	{
		foreach (TutorialActionComponent action in actionComponents)
		{
			if (action.enabled)
			{
                action.DoActions(playerId);
			}
		}
	}

	public void ForwardMessageToComponent(string classFullTypeName, string methodName, GameObject playerId, object[] argsList)
	{
		TutorialComponent component = (TutorialComponent) GetComponent(classFullTypeName);
		if (component == null)
		{
			Logger.ErrorConcat(GameLog.TUTORIAL, "Failed to find component of type " + classFullTypeName + " ", this);
			return;
		}

		Type componentType = Type.GetType(classFullTypeName);
		MethodInfo methodInfo = componentType.GetMethod(methodName);
		if (methodInfo == null)
		{
			Logger.Error(GameLog.TUTORIAL, classFullTypeName + " has no method called " + methodName);
			return;
		}

		ParameterInfo[] methodParameters = methodInfo.GetParameters();
		// Methods with more than one parameter receive playerId and the whole argsList as the
		// second argument; all others receive only playerId.
		if (methodParameters.Length > 1)
		{
			methodInfo.Invoke(component, new object[] { playerId, argsList });
		}
		else
		{
			methodInfo.Invoke(component, new object[] { playerId });
		}
	}

	public void PlayerLeft(GameObject playerId, params object[] data)
	{
		// Unlike PlayerFinished, the item is deactivated before its components are told.
		InProgress = false;
		tutorialSequence.activeItems.Remove(this);
		
		foreach (TutorialComponent component in tutorialComponents)
		{
			component.PlayerLeft(playerId, data);
		}
	}

	void Update()
	{
		if (tutorialSequence.clientOnly && InProgress)
		{
			// Every trigger must be Complete; with no triggers TrueForAll returns true, so the
			// actions start on the first frame.
			triggersComplete = Array.TrueForAll(triggerComponents, a => a.Complete);

			if (!triggersComplete)
			{
				return;
			}

			// actionsStarted limits DoActions to one call per start, while completion is still
			// checked every frame.
			if (!actionsStarted)
			{
				foreach (TutorialActionComponent action in actionComponents)
				{
                    action.DoActions(PlayerControlClient.localPlayer);
				}

				actionsStarted = true;
			}

			actionsComplete = Array.TrueForAll(actionComponents, a => a.Complete);

			// All actions complete - start the next items
			if (actionsComplete)
			{
				GameObject player = PlayerControlClient.localPlayer;
				// Next items start before this one finishes, so the sequence's activeItems is not
				// left empty between steps.
				foreach (TutorialSequenceItem item in nextItems)
				{
					item.PlayerStarted(player);
				}
				PlayerFinished(player);
			}
		}
	}
}
