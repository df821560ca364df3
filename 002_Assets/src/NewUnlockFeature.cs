/*
 * Tracks each character's progress toward unlocking items and builds snapshot data for a progress
 * UI. ItemUnlocks, UnlockTracker and UnlockRequirementTracker form the saved, owner-synced tree of
 * remaining time and per-requirement counts stored on CharacterData. ItemUnlockComponent.Start
 * builds a static table of unlock rules from the item database once, shared by all instances.
 * ItemUnlockProgressUIData then joins that table with the character's trackers, so Start must have
 * run first. Static helpers find, set and reset single requirement trackers.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;

[Serializable]
public class ItemUnlocks
{
	/// <summary>
	/// These flags mark each field for syncing to the owner and for saving.
	/// </summary>
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public UnlockTracker[] m_unlockTrackers = new UnlockTracker[0];
}

[Serializable]
public class UnlockTracker
{
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public int m_itemUid;
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public float m_remainingTime;
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public UnlockRequirementTracker[] m_requirementTrackers;
}

[Serializable]
public class UnlockRequirementTracker
{
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public int m_requirementUid;
	[PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
	public int m_currentValue;

	public UnlockRequirementTracker()
	{}
}

public class ItemUnlockComponent : uLink.MonoBehaviour
{
	/// <summary>
	/// Shared across all instances, and null until the first Start. Only items that are not always
	/// unlocked are listed.
	/// </summary>
	private static List<ItemUnlock> _s_unlockData;
	public static List<ItemUnlock> s_unlockData { get { return _s_unlockData; } }
	
	public GameItemDatabase m_itemDatabase;
	private CharacterData m_characterData;
	private InCombatComponent m_inCombatComponent;
	private GameObject m_player;
	[DebugTools.DebugField]
	public int testDumpItemUid;
	public bool dumpItemUIData;

	/// <summary>
	/// Filled once in Start with the 60-second and 30-second toast warnings.
	/// </summary>
	private static TimeRemainingWarning[] s_warnings = new TimeRemainingWarning[2];

	private static ItemUnlockData GetUnlockData(IGameItem itemReference)
	{
		return itemReference.GetItemUnlockData();
	}

	/// <summary>
	/// Searches the static table in order and returns null for an item with no rule. It throws if
	/// Start has never run.
	/// </summary>
	private static ItemUnlockData GetUnlockData(int itemUid)
	{

		foreach (ItemUnlock t in _s_unlockData)
		{
			if (itemUid == t.m_itemUid)
			{
				return t.m_unlockData;
			}
		}
		return null;
	}

	[Serializable]
	public class ItemUnlock
	{
		public ItemUnlockData m_unlockData;
		public int m_itemUid;

		public ItemUnlock(ItemUnlockData unlockData, int itemUid)
		{
			this.m_unlockData = unlockData;
			this.m_itemUid = itemUid;
		}
	}
	
	[Serializable]
	public class Warning
	{
		public int m_seconds;
		public bool fired;
	}

	private class TimeRemainingWarning
	{
		public TextID m_textID;
		public int m_seconds;
	}

	void Start()
	{
		m_characterData = this.gameObject.GetComponent<NetworkUserClientState>().Character;

		// The null check means the table is built once per process; later instances reuse it and
		// also skip the warnings setup.
		if (_s_unlockData == null)
		{
			_s_unlockData = new List<ItemUnlock>();

			foreach (GameItemDatabase.SaveItem o in m_itemDatabase.saveList)
			{
				if (!o.m_unlockData.AlwaysUnlocked())
				{
					_s_unlockData.Add(new ItemUnlock(o.m_unlockData, o.m_uid));
				}	
			}

			s_warnings[0] = new TimeRemainingWarning() {m_textID = TextID.ToastGuestBotMinuteRemaining, m_seconds = 60};
			s_warnings[1] = new TimeRemainingWarning() {m_textID = TextID.ToastGuestBotSecondsRemaining, m_seconds = 30};
		}
	}

	void Update()
	{
		// Debug hook: setting the flag dumps UI data for testDumpItemUid once, then clears the
		// flag.
		if (dumpItemUIData)
		{
			dumpItemUIData = false;
			ItemUnlockProgressUIData data = GetItemUIData(testDumpItemUid);
			print(data);
		}
	}

	/// <summary>
	/// Returns the first tracker that matches the requirement uid, or null, and throws if the
	/// tracker array is null.
	/// </summary>
	public static UnlockRequirementTracker GetUnlockRequirementTracker(UnlockTracker parentUnlock, int requirementUid)
	{
		foreach (UnlockRequirementTracker tracker in parentUnlock.m_requirementTrackers)
		{
			if (tracker.m_requirementUid == requirementUid)
			{
				return tracker;
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetUnlockRequirementTracker, but private to this class.
	/// </summary>
	static UnlockRequirementTracker GetRequirementTracker(UnlockTracker parentUnlock, int requirementUid)
	{
		foreach (UnlockRequirementTracker tracker in parentUnlock.m_requirementTrackers)
		{
			if (tracker.m_requirementUid == requirementUid)
			{
				return tracker;
			}
		}
		return null;
	}

	/// <summary>
	/// Sets only the uid and leaves the current value as it was.
	/// </summary>
	public static void Initialise(UnlockRequirementTracker tracker, int uid)
	{
		tracker.m_requirementUid = uid;
	}

	/// <summary>
	/// Adds changeValue to the count, 1 by default; a negative change lowers it.
	/// </summary>
	public static void IncrementRequirement(UnlockRequirementTracker tracker, int targetValue, int changeValue = 1)
	{
		tracker.m_currentValue += changeValue;
	}

	public static void ResetProgress(UnlockRequirementTracker tracker)
	{
		tracker.m_currentValue = 0;
	}

	/// <summary>
	/// Creates an empty ItemUnlocks on the character when none exists, so later lookups have a
	/// container. Returns null when the item has no tracker.
	/// </summary>
	UnlockTracker FindUnlockTracker(int itemUid)
	{
		if (m_characterData.itemUnlockTracker == null)
		{
			m_characterData.itemUnlockTracker = new ItemUnlocks();
		}
		if (m_characterData.itemUnlockTracker.m_unlockTrackers.Length > 0)
		{
			foreach (UnlockTracker tracker in m_characterData.itemUnlockTracker.m_unlockTrackers)
			{
				if (itemUid == tracker.m_itemUid)
				{
					return tracker;
				}
			}
		}
		
		return null;
	}

	public ItemUnlockProgressUIData GetItemUIData(int itemUid)
	{
		return new ItemUnlockProgressUIData(this, itemUid);
	}

	[RPC]
	void ShowTimeRemainingWarning(TimeRemainingWarning warning)
	{
		print("Debug: Firing toast popup warning event (won't work until UI team create popup)");
	}

	[RPC]
	void GoToHangar()
	{
		IGameUI.OpenHangar();
	}
		
	public class ItemUnlockProgressUIData
	{
		public ItemUnlockProgressUIDataRequirementSet[] m_requirementSets;
		public float m_timeRemaining;
		public float m_maxTime;

		/// <summary>
		/// When the item has no unlock rule, this logs the uid in hex (255 becomes 0xFF) and leaves
		/// m_requirementSets null and both times at 0.
		/// </summary>
		public ItemUnlockProgressUIData(ItemUnlockComponent unlockComponent, int itemUid)
		{
			ItemUnlockData unlockData = GetUnlockData(itemUid);

			if (unlockData == null)
			{
				Logging.Logger.Error(GameLog.PROGRESSION, "supplied itemUid has no unlock data 0x" + itemUid.ToString("X"));
				return;
			}

			m_requirementSets = new ItemUnlockProgressUIDataRequirementSet[unlockData.m_requirementSets.Length];

			int i = 0;
			foreach (ItemUnlockData.RequirementSet requirementSet in unlockData.m_requirementSets)
			{
				m_requirementSets[i] = new ItemUnlockProgressUIDataRequirementSet(unlockComponent, itemUid, requirementSet);
				i++;
			}

			// Max time comes from the rule, while remaining time stays 0 when the character has no
			// tracker for the item.
			m_maxTime = unlockData.m_unlockDuration;

			if(unlockComponent != null)
			{
				UnlockTracker parentUnlock = unlockComponent.FindUnlockTracker(itemUid);
				if (parentUnlock != null)
				{
					m_timeRemaining = parentUnlock.m_remainingTime;
				}
			}
			else
			{
				Logging.Logger.Error(GameLog.PROGRESSION, "passed unlock component is null");
			}
		}

		public class ItemUnlockProgressUIDataRequirementSet
		{
			public ItemUnlockProgressUIDataRequirement[] m_requirements;

			/// <summary>
			/// Builds one UI entry per requirement, in the rule's order.
			/// </summary>
			public ItemUnlockProgressUIDataRequirementSet(ItemUnlockComponent unlockComponent, int itemUid, ItemUnlockData.RequirementSet requirementSet)
			{
				m_requirements = new ItemUnlockProgressUIDataRequirement[requirementSet.m_requirements.Length];

				int i = 0;
				foreach (ItemUnlockData.RequirementSet.Requirement requirement in requirementSet.m_requirements)
				{
					m_requirements[i] = new ItemUnlockProgressUIDataRequirement(unlockComponent, itemUid, requirement);
					i++;
				}
			}

			public class ItemUnlockProgressUIDataRequirement
			{
				public int m_requirementUid;
				public int m_targetValue;
				public int m_currentValue;

				public ItemUnlockProgressUIDataRequirement(ItemUnlockComponent unlockComponent, int itemUid, ItemUnlockData.RequirementSet.Requirement requirement)
				{
					m_requirementUid = requirement.m_requirementUid;
					m_targetValue = requirement.m_targetValue;

					// Each requirement looks up the item tracker again. A missing item tracker or
					// requirement tracker shows progress 0 against the target.
					UnlockTracker parentTracker = unlockComponent.FindUnlockTracker(itemUid);
					if (parentTracker != null)
					{
						UnlockRequirementTracker reqTracker = GetUnlockRequirementTracker(parentTracker, this.m_requirementUid);
						if (reqTracker != null)
						{
							m_currentValue = reqTracker.m_currentValue;
						}
						else
						{
							m_currentValue = 0;
						}
					}
					else
					{
						m_currentValue = 0;
					}
				}
			}
		}
	}
}
