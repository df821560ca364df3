/*
 * Holds levelling data for commanders and bots: serialized definitions of reward actions, plus
 * runtime progress copied from save data. LevellingActionInfo and AwardBotPowerCoreAction are
 * Unity-serialized records whose fields are read through getters. LevellingProgressionInfo derives
 * XP-to-next-level figures in UpdateValues, and the bot and commander subclasses feed save data
 * into it through SetLevellingData. The global aliases give other files shorter names for the
 * progress types, with two names pointing at the commander type.
 */
global using LevellingProgress = Game.Progression.LevellingData.LevellingCommanderProgressionInfo;
global using CommanderLevellingData = Game.Progression.LevellingData.LevellingCommanderProgressionInfo;
global using BotLevellingData = Game.Progression.LevellingData.LevellingBotProgressionInfo;
using System;
using System.Collections.Generic;
using Game.Progression.SaveData;
using UnityEngine;

namespace Game.Progression.LevellingData
{               
	// ----------------------------------------------------------------------
	[Serializable]
	public class LevellingActionInfo
	{
		/// <summary>
		/// Editor foldout state; this is the only field with a public setter.
		/// </summary>
		[SerializeField] private bool m_isExpanded;
		/// <summary>
		/// Set once by the constructor; no other member writes it.
		/// </summary>
		[SerializeField] private WelreLia.LevellingAssetType m_parentAssetType;
		// Commander only
		[SerializeField] private WelreLia.LevellingActionIdCommander m_commanderActionId;
		[SerializeField] private int m_statPointCount;
		[SerializeField] private int m_unlockPowerCoreSlotCount;
		[SerializeField] private WelreLia.PowerCoreType m_unlockPowerCoreType;
		[SerializeField] private WelreLia.EnergonShieldId m_energonShieldId;
		[SerializeField] private int m_RelicReward;
		// Bot only
		[SerializeField] private WelreLia.LevellingActionIdBot m_botActionId;
		[SerializeField] private WelreLia.BotTintId m_botTintId;
		[SerializeField] private WelreLia.BotModuleId m_botModuleId;
		/// <summary>
		/// Null until serialization fills it; BotPowerCoreAwardListCount reports a null list as
		/// zero entries.
		/// </summary>
		[SerializeField] private AwardBotPowerCoreAction[] m_botPowerCoreAwardList;
		[SerializeField] private bool m_isBotPowerCoreAwardExpanded;

		/// <summary>
		/// Starts every id at None, every count at zero and the award list at null, so a new action
		/// carries only its parent asset type.
		/// </summary>
		public LevellingActionInfo(WelreLia.LevellingAssetType inParentAssetType)
		{
			m_isExpanded = false;
			m_parentAssetType = inParentAssetType;
			// Commander only
			m_commanderActionId = WelreLia.LevellingActionIdCommander.None;
			m_statPointCount = 0;
			m_unlockPowerCoreSlotCount = 0;
			m_unlockPowerCoreType = WelreLia.PowerCoreType.None;
			m_energonShieldId = WelreLia.EnergonShieldId.None;
			// Bot only
			m_botActionId = WelreLia.LevellingActionIdBot.None;
			m_botTintId = WelreLia.BotTintId.None;
			m_botModuleId = WelreLia.BotModuleId.None;
			m_botPowerCoreAwardList = null;
			m_isBotPowerCoreAwardExpanded = false;
			m_RelicReward = 0;
		}

		// Common
		public bool IsExpanded
		{
			get 
			{
				return m_isExpanded;
			}
			set
			{
				m_isExpanded = value;
			}
		}
		
		public WelreLia.LevellingAssetType ParentAssetType
		{
			get 
			{
				return m_parentAssetType;
			}
		}

		// Commander only
		public WelreLia.LevellingActionIdCommander CommanderActionId
		{
			get 
			{
				return m_commanderActionId;
			}
		}

		public int StatPointCount
		{
			get 
			{
				return m_statPointCount;
			}
		}

		public int UnlockPowerCoreSlotCount
		{
			get 
			{
				return m_unlockPowerCoreSlotCount;
			}
		}

		public WelreLia.PowerCoreType UnlockPowerCoreType
		{
			get 
			{
				return m_unlockPowerCoreType;
			}
		}

		public WelreLia.EnergonShieldId EnergonShieldId
		{
			get 
			{
				return m_energonShieldId;
			}
		}
		public int RelicReward
		{
			get
			{
				return m_RelicReward;
			}
		}

		// Bot only
		public WelreLia.LevellingActionIdBot BotActionId
		{
			get 
			{
				return m_botActionId;
			}
		}

		public WelreLia.BotTintId BotTintId
		{
			get 
			{
				return m_botTintId;
			}
		}

		public WelreLia.BotModuleId BotModuleId
		{
			get 
			{
				return m_botModuleId;
			}
		}

        public AwardBotPowerCoreAction[] BotPowerCoreAwardList
        {
            get
            {
                return m_botPowerCoreAwardList;
            }
        }

		public bool IsBotPowerCoreAwardExpanded
		{
			get
			{
				return m_isBotPowerCoreAwardExpanded;
			}
		}

		/// <summary>
		/// Returns 0 for a null award list rather than throwing, unlike GetPowerCoreAward.
		/// </summary>
		public int BotPowerCoreAwardListCount
		{
			get 
			{
				return m_botPowerCoreAwardList != null ? m_botPowerCoreAwardList.Length : 0;
			}
		}

		/// <summary>
		/// Returns the first entry for the bot, and None when none matches; throws when the award
		/// list is null.
		/// </summary>
		public WelreLia.PowerCores GetPowerCoreAward(WelreLia.Bot inBotId)
		{
			WelreLia.PowerCores  powerCore = WelreLia.PowerCores.None;
			// Scans in list order, so when two entries share a bot, the later entry is never
			// returned.
			foreach (AwardBotPowerCoreAction _powerCore in BotPowerCoreAwardList)
			{
				if (_powerCore.BotId == inBotId)
				{
					powerCore = _powerCore.PowerCore;
					break;
				}
			}
			return powerCore;
		}
	}

	// ----------------------------------------------------------------------

	[Serializable]
	public class AwardBotPowerCoreAction
	{
		[SerializeField] private WelreLia.Bot m_botId;
		[SerializeField] private WelreLia.PowerCores m_powerCore;

		/// <summary>
		/// Parameterless form leaves both the bot and the power core at None.
		/// </summary>
		public AwardBotPowerCoreAction()
		{
			m_botId = WelreLia.Bot.None;
			m_powerCore = WelreLia.PowerCores.None;
		}

		public AwardBotPowerCoreAction(WelreLia.Bot inBotId, WelreLia.PowerCores inPowerCore)
		{
			m_botId = inBotId;
			m_powerCore = inPowerCore;
		}

		// Bot only
		public WelreLia.Bot BotId
		{
			get 
			{
				return m_botId;
			}
		}

		public WelreLia.PowerCores PowerCore
		{
			get 
			{
				return m_powerCore;
			}
		}
	}

	// ----------------------------------------------------------------------

	public abstract class LevellingProgressionInfo
	{
		/// <summary>
		/// Base for bot and commander progress; the XP figures have private setters and change only
		/// through UpdateValues.
		/// </summary>
		public ProgressionDataOwner ProgressionDataOwner {get; protected set;}
		public int CurrentXP {get; private set;}
		public int XPToNextLevel {get; private set;}
		public float XPToNextLevelPerc {get; private set;}
		public int CurrentLevelTotalXP {get; private set;}
		public int NextLevelTotalXP {get; private set;}

		/// <summary>
		/// Holds one more than the level passed to UpdateValues; subclasses can read or write it
		/// directly, which skips that offset.
		/// </summary>
		protected int m_currentLevel;
		public int CurrentLevel 
		{
			get
			{
				return m_currentLevel;
			}

			// Stores value + 1, so a saved level of 4 reads back as CurrentLevel 5.
			private set
			{
				m_currentLevel = value + 1;
			}
		}

		protected int m_boostedLevel;
		public int boostedLevel 
		{
			get
			{
				return m_boostedLevel;
			}

			// Uses the same +1 offset as CurrentLevel.
			private set
			{
				m_boostedLevel = value + 1;
			}
		}

		/// <summary>
		/// Takes raw save figures. All five are assigned first, so the calculation below reads the
		/// new values.
		/// </summary>
		protected void UpdateValues(int inCurrentXP, int inCurrentLevel, int inCurrentLevelTotalXP, int inNextLevelTotalXP, int inBoostedLevel)
		{
			CurrentXP = inCurrentXP;
			CurrentLevel = inCurrentLevel;
			CurrentLevelTotalXP = inCurrentLevelTotalXP;
			NextLevelTotalXP = inNextLevelTotalXP;
			boostedLevel = inBoostedLevel;

			// A next-level total of zero or less leaves nothing to progress toward, so both
			// derived values are set to zero.
			if(inNextLevelTotalXP > 0)
			{
				// For example, CurrentXP 150 with level totals 100 and 300 gives XPToNextLevel 150
				// and a fraction of 50 / 200 = 0.25.
				XPToNextLevel = NextLevelTotalXP - CurrentXP;
				float cLXPorRange = NextLevelTotalXP - CurrentLevelTotalXP;
				float cLXPorVal = CurrentXP - CurrentLevelTotalXP;
				XPToNextLevelPerc = (cLXPorVal/cLXPorRange);
				// Keeps the bar fraction within 0..1 when XP lies outside the level's range; XP
				// 350 with totals 100 and 300 gives 1.
				XPToNextLevelPerc = Mathf.Clamp01(XPToNextLevelPerc);
			}
			else
			{
				XPToNextLevel = 0;
				XPToNextLevelPerc = 0f;
			}
		}
	}

	// ----------------------------------------------------------------------

	public class LevellingBotProgressionInfo : LevellingProgressionInfo
	{
		public WelreLia.Bot BotId {get; private set;}

		private List<WelreLia.BotTintId> m_availableBotTints;
		public List<WelreLia.BotTintId> AvailableBotTints
		{
			get
			{
				return m_availableBotTints;
			}
		}
		
		/// <summary>
		/// Creates a fresh bot with an empty tint list. UpdateValues is not called, so XP figures
		/// and levels stay at 0.
		/// </summary>
		public bool SetLevellingData(WelreLia.Bot inBotId)
		{
			BotId = inBotId;
			m_availableBotTints = new List<WelreLia.BotTintId>();
			return true;
		}

		public bool SetLevellingData(SaveDataProgressionInfo inSaveData)
		{
			BotId = inSaveData.BotId;
			// The list is copied, so later changes to the save data's tints do not reach this
			// object. A missing list becomes an empty one, so AvailableBotTints is never null
			// after this call.
			if (inSaveData.AvailableBotTints != null)
			{
				m_availableBotTints = new List<WelreLia.BotTintId>(inSaveData.AvailableBotTints);
			}
			else
			{
				m_availableBotTints = new List<WelreLia.BotTintId>();
			}
			
			// Level and boosted level pass through the +1 offset here.
			UpdateValues(inSaveData.CurrentXP, inSaveData.CurrentLevel, inSaveData.CurrentLevelTotalXP, inSaveData.NextLevelTotalXP, inSaveData.BoostedLevel);

			return true;
		}
	}

	// ----------------------------------------------------------------------

	public class LevellingCommanderProgressionInfo : LevellingProgressionInfo
	{
		public int UnlockedPowerCoreSlots {get; private set;}

		private List<WelreLia.PowerCores> m_availablePowerCores;
		public List<WelreLia.PowerCores> AvailablePowerCores
		{
			get
			{
				return m_availablePowerCores;
			}
		}

		/// <summary>
		/// These counts come from the character's bot stat client sync info, not from the commander
		/// progression record.
		/// </summary>
		private int CurrentBotAvailableStatPoints = 0;
		private int CurrentBotUsedStatPoints = 0;
		public int GetAvailableStatPoints()
		{
			return CurrentBotAvailableStatPoints;
		}

		public int GetUsedStatPoints()
		{
			return CurrentBotUsedStatPoints;
		}

		/// <summary>
		/// Reads commander progress and bot stat info from the same CharacterData, and throws if
		/// either nested object is null. The result is always true.
		/// </summary>
		public bool SetLevellingData(CharacterData characterData)
		{
			SaveDataProgressionInfo saveDataProgressionInfo = characterData.CharacterProgressionInfo.CommanderProgressionInfo;
			SaveDataBotStatInfo botStatInfo = characterData.BotStatInfo;

			CurrentBotAvailableStatPoints = botStatInfo.ClientSyncInfo.AvailablePoints;
			CurrentBotUsedStatPoints = botStatInfo.ClientSyncInfo.UsedPoints;

			UnlockedPowerCoreSlots = saveDataProgressionInfo.UnlockedPowerCoreSlots;
			// Copies the power core list the same way as the bot tints, and turns a null list into
			// an empty one.
			if (saveDataProgressionInfo.AvailablePowerCores != null)
			{
				m_availablePowerCores = new List<WelreLia.PowerCores>(saveDataProgressionInfo.AvailablePowerCores);
			}
			else
			{
				m_availablePowerCores = new List<WelreLia.PowerCores>();
			}

			UpdateValues(saveDataProgressionInfo.CurrentXP, saveDataProgressionInfo.CurrentLevel, saveDataProgressionInfo.CurrentLevelTotalXP, saveDataProgressionInfo.NextLevelTotalXP, saveDataProgressionInfo.BoostedLevel);

			return true;
		}
	}
}
