/*
 * Base for logic gates that combine several objective values into one output objective. On the
 * Client with a valid newObjective, Start registers Callback for each trigger's objective, seeds
 * every trigger's current value and runs ProcessLogic once. Each change then updates the matching
 * Trigger and runs ProcessLogic again. Subclasses implement ProcessLogic and call SetTrue, which
 * writes valueIfTrue or valueIfFalse into newObjective. Server instances register nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using Logging;

public class LogicTrigger : MonoBehaviour
{
	public enum Environment
	{
		Server,
		Client,
	}
	
	public Environment environment;
	
	[System.Serializable]
	public class Trigger
	{
		[Objective]
		public int objective;
		public int targetValue;
		public bool exactValue;
		
		private int currentValue;
		
		public void SetCurrentValue(int _currentValue)
		{
			currentValue = _currentValue;
		}
		
		/// <summary>
		/// With targetValue 3 and currentValue 4, an exact match fails but the default at-least
		/// test passes.
		/// </summary>
		public bool MatchesValue()
		{
			if (exactValue)
			{
				return currentValue == targetValue;
			}
			return (currentValue >= targetValue);
		}
	}

	[Objective]
	public int newObjective;
	public int valueIfTrue;
	public int valueIfFalse;
	public List<Trigger> triggers = new List<Trigger>(); 
	
	public void Start()
	{
		bool client = true;
		if (environment == Environment.Server)
		{
			client = false;
		}
		
		if (newObjective.IsUidValid() && client)
		{
			foreach (Trigger trigger in triggers)
			{
				if (trigger.objective.IsUidValid())
				{
					Objectives.RegisterListener(trigger.objective, new ObjectiveChangedCallback(Callback), trigger.targetValue );
				}
			}
			
			Initialise();
		}
	}
	
	void Initialise()
	{
		foreach (Trigger trigger in triggers)
		{
			trigger.SetCurrentValue(Objectives.GetObjective(trigger.objective));
		}

		ProcessLogic();
	}
	
	public void OnDestroy()
	{
		foreach (Trigger trigger in triggers)
		{
			Objectives.DeRegisterListener(trigger.objective, new ObjectiveChangedCallback(Callback));
		}
	}
	
	public void Callback(int objective, int value)
	{
		foreach (Trigger trigger in triggers)
		{
			if (trigger.objective == objective)
			{
				trigger.SetCurrentValue(value);
				// Only the first trigger watching this objective is updated; a later trigger on
				// the same objective keeps its old value.
				break;
			}
		}

		ProcessLogic();
	}
	
	public void SetTrue(bool value)
	{
		if (value)
		{
			Objectives.SetObjective(newObjective, valueIfTrue);
		}
		else
		{
			Objectives.SetObjective(newObjective, valueIfFalse);
		}
	}
	
	public virtual void ProcessLogic()
	{
		Logging.Logger.Error( GameLog.TRIGGERS, "LogicTrigger should always be extended and not used directly");
	}
}
