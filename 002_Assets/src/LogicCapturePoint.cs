/*
 * A capture point that adds data-driven outcomes to KOTHCapturePointComponent: per-faction
 * preconditions built from LogicGate inputs, per-faction objective changes, per-faction messages
 * to other objects, and a flag bitmask. The SetVisibility RPC shows or hides the attached locator
 * marker only for the local user's faction.
 */
using System.Collections.Generic;
using UnityEngine;
using uLink;
using WelreLia;

public class LogicCapturePoint : KOTHCapturePointComponent
{
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum Flags
	{
		/// <summary>
		/// Flags are bit values tested with TestFlag, so each new entry needs its own bit, for
		/// example 1 &lt;&lt; 1.
		/// </summary>
		ShouldFlashHudOnStateChange = 1 << 0
	}
	public Flags flags;

    [System.Serializable]
    public class FactionPreconditions
    {
        public Faction faction;
        public List<LogicGate.Input> preconditions;

        public static bool PreconditionsMet(List<FactionPreconditions> preconditions, Faction faction)
        {
            // The result starts true, so a faction with no entries passes. &= evaluates every
            // matching input instead of stopping at the first false one, so each input's State is
            // refreshed.
            bool result = true;
            foreach (FactionPreconditions precondition in preconditions)
            {
                if (precondition.faction == faction)
                {
                    foreach (LogicGate.Input input in precondition.preconditions)
                    {
                        result &= input.Evaluate();
                    }
                }
            }
            return result;
        }
    }

	[System.Serializable]
	public class FactionObjectives
	{
		public Faction faction;
		[ObjectiveDefinitionProperty]
		public int objective;

		public void DoFactionObjective(Faction inputFaction, int delta)
		{
			if (faction == inputFaction)
			{
				// Decreases are skipped once the objective is at zero or below. For example, value
				// 0 with delta -1 does nothing, while value 2 with delta -1 is applied.
				if(Objectives.GetObjective(objective) > 0 || delta > 0)
				{
					Objectives.IncrementObjective(objective, delta);
				}
			}
		}
	}

	public List<FactionObjectives> outputCaptureObjectives;

	public enum Message
	{
		On,
		Kill,
		Enable,
		Disable
	}

	[System.Serializable]
	public class FactionMessages
	{
		public Faction faction;
		public GameObject destination;
		public Message message;
		
		public void DoSendMessages(Faction inputFaction)
		{
			if (faction == inputFaction && destination != null)
			{
				switch (message)
				{
				case Message.Enable:
						destination.SetActive(true);
						break;
				case Message.Disable:
						destination.SetActive(false);
						break;
					// On and Kill reach the destination as an OnReceiveMessage call carrying the
					// enum value; a destination without that method ignores it.
					default:
						destination.SendMessage("OnReceiveMessage", message, SendMessageOptions.DontRequireReceiver);
						break;
				}
			}
		}
	}
	
	public List<FactionMessages> outputCaptureMessages;
	
    public List<FactionPreconditions> preconditions;
    
    LocatorHUDComponent locatorHUDComponent;

    public bool ShouldFlashHudOnStateChange
    {
        get { return TestFlag(Flags.ShouldFlashHudOnStateChange); }
    }

    public bool TestFlag(Flags flag)
    {
        return (flags & flag) != 0;
    }

    void Awake()
    {
        locatorHUDComponent = GetComponent<LocatorHUDComponent>();
	}

    [RPC]
    void SetVisibility(Faction faction, bool visibility)
    {
        if (locatorHUDComponent && faction == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true))
        {
            // This sets isVisible rather than disabling the component, so no HUD remove event is
            // sent; LateUpdate stops updating once alpha is zero.
            locatorHUDComponent.isVisible = visibility;
        }
    }
}
