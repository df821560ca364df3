/*
 * Shows or hides the attached locator HUD from an objective's value, and can limit this to allied
 * or enemy players. Start hides the HUD and registers the base listener only when
 * locatorHudComponent is set. Initialise then waits one frame and feeds the current objective
 * value through Callback. Callback replaces the base version, so the one-shot and threshold rules
 * do not apply here.
 */
using System.Collections;
using UnityEngine;
using Logging;

/* 
 * Used to show the locator hud when an objective is active.
 */
[RequireComponent(typeof(LocatorHUDComponent))]
public class LocatorHudTrigger : BaseTrigger
{
	public enum ShowTo
	{
		All,
		Allies,
		Enemies
	}
	
	public LocatorHUDComponent locatorHudComponent;

	public ShowTo showTo;

	public override void Start()
	{
		if(locatorHudComponent)
		{
			locatorHudComponent.Hide();

			base.Start();
		}
		else
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "No reference to a LocatorHUDComponent to use", this );
		}
		
		// Runs even when the component is missing; Callback then logs the same error.
		StartCoroutine(Initialise());
	}
	
	IEnumerator Initialise()
	{
		//HACK: Wait so the players' faction is set as this requires waiting on all player inventories 
		yield return new WaitForEndOfFrame();
		
		Callback(objective, Objectives.GetObjective(objective));
	}

	public override void Callback(int objective, int value)
	{
		if(showTo != ShowTo.All)
		{
			var faction = FactionProvider.GetFaction( gameObject, true );
		
			if (faction == Faction.UNKNOWN)
			{
				if(showTo == ShowTo.Allies || showTo == ShowTo.Enemies)
				{
					Logging.Logger.Error( GameLog.TRIGGERS, "Cannot show to allies or enemies if this object has no faction", this );
					return;
				}
			}
		
			var playerFaction = IGameUI.GetFactionClient(null);
	
			if(playerFaction == Faction.UNKNOWN)
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "failed to get player faction" , this );
				return;
			}

			if((showTo == ShowTo.Allies && faction != playerFaction) ||
			   (showTo == ShowTo.Enemies && faction == playerFaction))
			{
				return;
			}
		}

		if (locatorHudComponent)
		{
			// Shows the HUD only on an exact match. With ObjectiveTarget 1, a value of 2 hides it.
			if (value == ObjectiveTarget)
			{
				locatorHudComponent.Show();
			}
			else
			{
				locatorHudComponent.Hide();
			}
		}
		else
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "No reference to a LocatorHUDComponent to use", this );
		}
	}
}
