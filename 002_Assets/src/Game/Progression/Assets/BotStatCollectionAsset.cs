using CoreUtils;
using System;
using Logging;
using talneria;
using WelreLia;
using UnityEngine;

namespace Game.Progression.Assets
{
	[Serializable]
	public class BotStatBaseCollectionAsset : ScriptableObject
	{
		/// <summary>
		/// Each base collection has its own Uid: A, B, C etc..
		/// </summary>
		[UnityEngine.SerializeField, ObjectiveId]
		private BotStatBaseCollectionId m_baseCollectionUid = BotStatBaseCollectionId.None;

		/// <summary>
		/// A list of stat entries which make up this base collection and how many base points each stat will receive.
		/// </summary>
		[UnityEngine.SerializeField]
		private BaseCollectionStat[] m_statList = null;

		/// <summary>
		/// A new asset gets one entry per BotStatId in the UID section, all at zero points, so the
		/// editor shows every stat ready to fill in.
		/// </summary>
		public BotStatBaseCollectionAsset()
		{
			m_baseCollectionUid = BotStatBaseCollectionId.None;
#pragma warning disable 612
			var ids = UidUtils.GetUidSectionElements<BotStatId>();
#pragma warning restore 612
			// With no IDs the list stays null, and GetBaseStatPoints would then throw when it
			// walks it.
			if(ids.Length > 0)
			{
				m_statList = new BaseCollectionStat[ids.Length];
				
				//populate the list with the stats available
				for(int i = 0; i < ids.Length; i++)
				{
					// Points start at zero here and are expected to be set in the editor
					// afterwards.
					m_statList[i] = new BaseCollectionStat(ids[i]); //we dont set base points beause the collection was just created * WARNING
				}
			}
		}

		public BotStatBaseCollectionId BaseCollectionUid
		{
			get { return m_baseCollectionUid; }
		}
		public BaseCollectionStat[] StatList
		{
			get { return m_statList; }
		}

		/// <summary>
		/// Retrieves a stat's base point value for assigning to a bot's stat on round start if it hasnt been altered through levelling.
		/// </summary>
		/// <param name="statId"></param>
		/// <returns></returns>
		public int GetBaseStatPoints(BotStatId statId)
		{
			// A stat missing from this collection yields zero base points; the first matching
			// entry wins if a stat appears twice.
			int result = 0;

			foreach(BaseCollectionStat baseStat in m_statList)
			{
				if(baseStat.StatId == statId)
				{
					result = baseStat.StatPoints;
					break;
				}
			}

			return result;
		}
	}

	[Serializable]
	public class BaseCollectionStat
	{
		/// <summary>
		/// The stat this entry refers to
		/// </summary>
		[UnityEngine.SerializeField]
		private BotStatId m_statId = BotStatId.None;
		
		/// <summary>
		/// Base points to assign to the stat on round start
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_statPoints = 0;

		/// <summary>
		/// Stat name storage for editor inspector.
		/// </summary>
		[UnityEngine.SerializeField]
		private string m_statName = string.Empty; //separate enum name to string for display

		/// <summary>
		/// The name is copied from the enum when the entry is made, so renaming the enum leaves old
		/// serialized names stale.
		/// </summary>
		public BaseCollectionStat(BotStatId statId)
		{
			m_statId = statId;
			m_statName = statId.ToString();
			m_statPoints = 0;
		}
		public BaseCollectionStat(BotStatId statId, int statPoints)
		{
			m_statId = statId;
			m_statName = statId.ToString();
			m_statPoints = statPoints;
		}


		public BotStatId StatId
		{
			get { return m_statId; }
		}
		public string StatName 	{ get { return m_statName; } }
		public int StatPoints 	{ get { return m_statPoints; } }
	}
	
	[Serializable]
	public class BotStatBaseCollectionAssignmentAsset : ScriptableObject
	{
		/// <summary>
		/// An accessible list containing all bot types and their associated stat base collections.
		/// </summary>
		[UnityEngine.SerializeField]
		private BaseCollectionAssignment[] m_baseCollectionAssignmentData = null;
		
		public BotStatBaseCollectionAssignmentAsset()
		{
			m_baseCollectionAssignmentData = null;
		}

		public BaseCollectionAssignment[] BaseCollectionAssignmentData
		{
			get { return m_baseCollectionAssignmentData; }
		}
	}

	[Serializable]
	public class BaseCollectionAssignment
	{
		/// <summary>
		/// Bot Uid enum
		/// </summary>
		[UnityEngine.SerializeField, ObjectiveId(typeof(Bot))]
		private Bot m_botId = Bot.None;
		
		/// <summary>
		/// Stat base collection Uid enum
		/// </summary>
		[UnityEngine.SerializeField, ObjectiveId(typeof(BotStatBaseCollectionId))]
		private BotStatBaseCollectionId m_baseCollectionId = BotStatBaseCollectionId.None;
		
		public BaseCollectionAssignment()
		{
			m_botId = Bot.None;
			m_baseCollectionId = BotStatBaseCollectionId.None;
		}
		
		public BaseCollectionAssignment(Bot botId)
		{
			m_botId = botId;
			m_baseCollectionId = BotStatBaseCollectionId.None;
		}
		public BaseCollectionAssignment(Bot botId, BotStatBaseCollectionId baseCollectionId)
		{
			m_botId = botId;
			m_baseCollectionId = baseCollectionId;
		}


		public Bot BotId { get { return m_botId; } }
		public BotStatBaseCollectionId BaseCollectionId { get { return m_baseCollectionId; } }
	}
	
	[Serializable]
	public class BotStatMainCollectionAsset : ScriptableObject
	{
		/// <summary>
		/// A list of the available bot stats that can be assigned to bots and modified.
		/// </summary>
		[UnityEngine.SerializeField]
		private BotStatAssetData[] m_botStatCollection;

		/// <summary>
		/// An accessible version of the bot stat list
		/// </summary>
		private System.Collections.Generic.Dictionary<BotStatId, BotStatAssetData> m_botStatList = null;

		public BotStatMainCollectionAsset()
		{
		}

		/// <summary>
		/// Populates the bot stat dictionary for faster access on each use rather than scanning the array each time.
		/// </summary>
		public void Init()
		{
			// Reuses the dictionary across calls so that Init can be run again after a reload.
			if(m_botStatList == null)
			{
				m_botStatList = new System.Collections.Generic.Dictionary<BotStatId, BotStatAssetData>();
			}
			else
			{
				m_botStatList.Clear();
			}

			//populate
			foreach(BotStatAssetData data in m_botStatCollection)
			{
				// Add throws on a duplicate StatId, and the foreach throws if the serialized array
				// is null.
				m_botStatList.Add(data.StatId, data);
			}
		}

		/// <summary>
		/// Returns the stat information for the corresponding stat on the main stat list.
		/// </summary>
		/// <returns></returns>
		public bool GetBotStatAssetData(BotStatId statUid, out BotStatAssetData statAssetData)
		{
			statAssetData = null;

			//if first time
			if( m_botStatList == null || m_botStatList.Count == 0)
			{
				// A collection with zero stats is rebuilt on every call, since an empty dictionary
				// counts as not yet initialised.
				Init();
			}

#pragma warning disable 612
			if(!UidUtils.IsUidValid(statUid))
			{
				Logger.Error(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the stat asset data because the stat ID is invalid.");
				return false;
			}

			if(!UidUtils.IsUidInSection<BotStatId>(statUid))
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the stat asset data because the stat ID {0} was not recognised as part of the BotStatId UID section.", EnumerationUtils.IntToHex(statUid));
				return false;
			}
#pragma warning restore 612

			if(!m_botStatList.TryGetValue(statUid, out statAssetData) )
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Failed to retrieve the asset stat data for the stat with ID: '{0}'.", UidUtils.GetFullUidName(statUid));
				return false;
			}

			return true;
		}
	}
}
