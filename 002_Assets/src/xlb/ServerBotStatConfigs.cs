using CoreUtils;
using System;
using System.Collections.Generic;
using WelreLia;
using xlb;
using Game;
using Game.Progression;
using Game.Progression.Assets;
using UnityEngine;
using Logging;

namespace xlb
{
	/// <summary>
	/// Server-only Bot stat configuration data and methods for managing the bot stat configuration logic during a game.
	/// </summary>
	public class ServerBotStatConfigs
	{
		/// <summary>
		/// A collection of all the main bot stat configuration data that will be applied to all bots.
		/// </summary>
		private BotStatMainCollectionAsset m_botStatMainCollectionAsset;

		/// <summary>
		/// A collection of all the base stat collections that can be applied to bots.
		/// This base collection is then modified by modifiers that adjust the base stats depending on XP level and aether level.
		/// </summary>
		private Dictionary<BotStatBaseCollectionId, BotStatBaseCollectionAsset> m_botStatBaseCollectionList;

		/// <summary>
		/// A list that determines which base stat collection has been assigned to each bot.
		/// </summary>
		private Dictionary<Bot, BotStatBaseCollectionId> m_baseCollectionAssignmentList;

		/// <summary>
		/// Set by LoadBoostStats and left null if the asset fails to load, so callers must check
		/// for null before use.
		/// </summary>
		public BoostStatPowerCoreDistribution m_boostPowerCoreMapping = null;
		public BoostStatBotClassDistribution m_boostBotClassMapping = null;
		



		/// <summary>
		/// Private so the only way in is Instance, which loads every asset exactly once per
		/// process.
		/// </summary>
		private ServerBotStatConfigs()
		{
			// Stays false until Init has run every loader; a loader that only logs an error does
			// not stop it being set to true.
			IsInitialised = false;
			Init();
		}

		private static ServerBotStatConfigs m_instance = null;
		/// <summary>
		/// Returns the singleton instance of the bot stat configuration for use during a game session.
		/// </summary>
		public static ServerBotStatConfigs Instance
		{
			get
			{
				// Not locked, so two threads reaching this check at once could each build an
				// instance and load the assets twice.
				if( m_instance == null )
				{
					m_instance = new ServerBotStatConfigs();
				}

				return m_instance;
			}
		}

		/// <summary>
		/// Set to true if the bot stat configuration has been successfully initialised.
		/// </summary>
		public bool IsInitialised { get; private set; }

		/// <summary>
		/// Retrieves the maximum assignable points possible for the stat with the specified ID.
		/// If the stat cannot be found or an error occurred, zero will be returned.
		/// </summary>
		/// <param name="statId"></param>
		/// <returns></returns>
		public int GetStatMaxAssignablePoints(BotStatId statId)
		{
			// Zero doubles as the answer for an unknown stat and for a stat whose configured
			// maximum is zero.
			int result = 0;

			BotStatAssetData statData = null;
			GetBotStatInfo(statId, ref statData);
			if(statData != null)
			{
				result = statData.MaxAssignablePoints;
			}

			return result;
		}

		/// <summary>
		/// Returns the per-point percentage for the stat, or 0.0 when the stat has no data, so a
		/// missing stat adds nothing rather than failing.
		/// </summary>
		public float GetBotStatPercentagePerPoint(BotStatId statId)
		{
			float result = 0.0f;

			BotStatAssetData statData = null;
			GetBotStatInfo(statId, ref statData);
			if(statData != null)
			{
				result = statData.PercentagePerPoint;
			}

			return result;
		}

		/// <summary>
		/// Returns the base stat collection data for the bot with the specified ID.
		/// </summary>
		/// <param name="botId"></param>
		/// <returns></returns>
		public BotStatBaseCollectionAsset GetBotStatBaseCollection(Bot botId)
		{
			// Null only before LoadBotStatBaseCollectionAssignmentAssets has run; after a failed
			// asset load it is an empty dictionary, and lookups reach the TryGetValue error
			// instead.
			if(m_baseCollectionAssignmentList == null)
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection for the bot with ID: '{0}' because the base collection assignment list has not yet been initialised.", UidUtils.GetFullUidName(botId));
				return null;
			}

			if(!UidUtils.IsUidValid(botId))
			{
				Logger.Error(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection because the bot ID is invalid.");
				return null;
			}

			// Only logs; the lookup still goes ahead with an ID from another UID section.
			if(!UidUtils.IsUidInSection<Bot>(botId))
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection because the ID: {0}, was not recognised as a valid bot ID", EnumerationUtils.IntToHex(botId));
			}

			BotStatBaseCollectionId baseCollectionId;
			if(!m_baseCollectionAssignmentList.TryGetValue(botId, out baseCollectionId))
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection ID for the bot with ID: '{0}' because the base collection assignment list does not contain this ID.", UidUtils.GetFullUidName(botId));
				return null;
			}

			// Each bot maps to a collection ID, and the ID resolves to the asset, so a bot sharing
			// an ID with another bot shares the same asset instance.
			return GetBotStatBaseCollection(baseCollectionId);
		}

		/// <summary>
		/// Returns the first bot state base collection with the specified ID.
		/// </summary>
		/// <param name="baseCollectionId"></param>
		/// <returns></returns>
		public BotStatBaseCollectionAsset GetBotStatBaseCollection(BotStatBaseCollectionId baseCollectionId)
		{
			if(m_botStatBaseCollectionList == null)
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection with ID: '{0}' because the base collection list has not yet been initialised.", UidUtils.GetFullUidName(baseCollectionId));
				return null;
			}

			if(!UidUtils.IsUidValid(baseCollectionId))
			{
				Logger.Error(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection because the ID is invalid.");
				return null;
			}

			// As with the bot overload, this only logs and the lookup continues.
			if(!UidUtils.IsUidInSection<BotStatBaseCollectionId>(baseCollectionId))
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection because the ID: {0}, was not recognised as a valid bot stat base collection ID", EnumerationUtils.IntToHex(baseCollectionId));
			}

			BotStatBaseCollectionAsset baseCollection = null;
			if(!m_botStatBaseCollectionList.TryGetValue(baseCollectionId, out baseCollection) )
			{
				Logger.ErrorFormat(ELogProgressionSystem.GameSetupSystem, "Cannot retrieve the bot stat base collection with ID: '{0}' because the base collection list does not contain this ID.", UidUtils.GetFullUidName(baseCollectionId));
			}

			// Null when the ID is missing from the list, with the error already logged.
			return baseCollection;
		}

		/// <summary>
		/// Order matters only in that every loader must have run before IsInitialised is set; the
		/// loaders do not read each other's data.
		/// </summary>
		private void Init()
		{
			LoadBotStatAssets();
			LoadBotStatBaseCollectionAssets();
			LoadBotStatBaseCollectionAssignmentAssets();
			LoadBoostStats();

			IsInitialised = true;
		}

		/// <summary>
		/// Loads the bot stats asset which contains the data specifying what each bot stat actually modifies.
		/// </summary>
		private void LoadBotStatAssets()
		{
			m_botStatMainCollectionAsset = Resources.Load( "Progression/BotStatMainCollection" ) as BotStatMainCollectionAsset;
			if( m_botStatMainCollectionAsset != null )
			{
				Logger.Debug( ELogProgressionSystem.GameSetupSystem, "Loaded bot stat main collection asset." );
				// Builds the lookup dictionary now so the first stat query does not have to.
				m_botStatMainCollectionAsset.Init();
			}
			else
			{
				// When this fails the field stays null, and GetBotStatInfo will then dereference
				// it on every stat query.
				Logger.Error( ELogProgressionSystem.GameSetupSystem, "Bot stat base collection assignment asset was NOT loaded." );
			}
		}

		/// <summary>
		/// Used as the converter for Array.ConvertAll; entries of another type become null.
		/// </summary>
		private static BotStatBaseCollectionAsset GetBotStatBaseCollectionAssetObject(UnityEngine.Object obj)
		{
			return obj as BotStatBaseCollectionAsset;
		}

		/// <summary>
		/// Loads all base bot stat collection assets and places them in an acessible collection which is
		/// indexed by base collection ID
		/// </summary>
		private void LoadBotStatBaseCollectionAssets()
		{
			//clear the list
			m_botStatBaseCollectionList = new Dictionary<BotStatBaseCollectionId, BotStatBaseCollectionAsset>();

			// Every asset in any Resources folder named BotStatBaseCollections is loaded, filtered
			// to BotStatBaseCollectionAsset.
			UnityEngine.Object[] baseCollectionArray = Resources.LoadAll("BotStatBaseCollections", typeof(BotStatBaseCollectionAsset));
			BotStatBaseCollectionAsset[] baseCollectionStatList = Array.ConvertAll<UnityEngine.Object, BotStatBaseCollectionAsset>(baseCollectionArray,
				new Converter<UnityEngine.Object, BotStatBaseCollectionAsset>(GetBotStatBaseCollectionAssetObject));

			//load each bot base collection asset individually and process it
			if( baseCollectionArray != null )
			{
				Logger.DebugFormat( ELogProgressionSystem.GameSetupSystem, "Loaded bot stat base collection asset array, size: {0}", baseCollectionArray.Length);

				foreach(BotStatBaseCollectionAsset baseCollection in baseCollectionStatList)
				{
					// Assets with an invalid or out-of-section UID are skipped with an error
					// instead of being keyed into the dictionary.
					if( UidUtils.IsUidValid(baseCollection.BaseCollectionUid) && UidUtils.IsUidInSection<BotStatBaseCollectionId>(baseCollection.BaseCollectionUid) )
					{
						Logger.DebugFormat(ELogProgressionSystem.GameSetupSystem, "Processing bot stat: {0}", baseCollection.BaseCollectionUid.ToString());
						//add each successfully loaded asset to the collection
						m_botStatBaseCollectionList.Add(baseCollection.BaseCollectionUid, baseCollection);
					}
					else
					{
						Logger.ErrorFormat( ELogProgressionSystem.GameSetupSystem, "The bot stat base collection assets have not been populated correctly. Uid is invalid on: {0}", baseCollection.ToString() );
					}
				}
			}
			else
			{
				Logger.Error( ELogProgressionSystem.GameSetupSystem, "Bot stat base collection asset array was NOT loaded." );
			}
		}

		/// <summary>
		/// Loads the asset that determines which bot stat base collection has been assigned to each bot.
		/// </summary>
		private void LoadBotStatBaseCollectionAssignmentAssets()
		{
			//make the bot stat base collection assignment list
			m_baseCollectionAssignmentList = new Dictionary<Bot,BotStatBaseCollectionId>();

			//attempt to load the bot stat base collection assignment data asset
			BotStatBaseCollectionAssignmentAsset baseCollectionAssignment =
				Resources.Load( "Progression/BotStatBaseCollectionAssignmentData" ) as BotStatBaseCollectionAssignmentAsset;

			// A failed load leaves the assignment list empty but not null, so per-bot lookups log
			// "does not contain this ID".
			if( baseCollectionAssignment != null )
			{
				Logger.Debug( ELogProgressionSystem.GameSetupSystem, "Loaded bot stat base collection assignment asset." );

				BaseCollectionAssignment[] assignments = baseCollectionAssignment.BaseCollectionAssignmentData;
				if(assignments == null)
				{
					Logger.Error( ELogProgressionSystem.GameSetupSystem, "Failed to find any data inside the base collection assignment asset.");
					// Returning here leaves the list empty; IsInitialised is still set by Init.
					return;
				}

				foreach(BaseCollectionAssignment assignment in assignments)
				{
					// Dictionary.Add throws on a bot listed twice in the asset, which aborts the
					// rest of Init.
					m_baseCollectionAssignmentList.Add(assignment.BotId, assignment.BaseCollectionId);
				}
			}
			else
			{
				Logger.Error( ELogProgressionSystem.GameSetupSystem, "Bot stat base collection assignment asset was NOT loaded." );
			}
		}

		/// <summary>
		/// Clears the out value first so callers see null whenever the lookup fails.
		/// </summary>
		private void GetBotStatInfo(BotStatId statUid, ref BotStatAssetData statAssetData)
		{
			statAssetData = null;
			m_botStatMainCollectionAsset.GetBotStatAssetData(statUid, out statAssetData);
		}
		


		/// <summary>
		/// The power core asset is optional for the class check: a failure is logged and loading
		/// carries on, while a missing class asset returns early.
		/// </summary>
		private void LoadBoostStats()
		{
			m_boostPowerCoreMapping = Resources.Load( "Progression/BoostStatPowerCoreDistribution" ) as BoostStatPowerCoreDistribution;
			if( m_boostPowerCoreMapping == null )
			{
				Logger.Error( ELogProgressionSystem.GameSetupSystem, "Boost stats power cores make up definition asset was NOT loaded." );
			}
			
			// The resource path reads "BoostSta" without the "t"; the asset must carry exactly
			// this name to load.
			m_boostBotClassMapping = Resources.Load( "Progression/BoostStaBotClassDistribution" ) as BoostStatBotClassDistribution;
			if( m_boostBotClassMapping == null )
			{
				Logger.Error( ELogProgressionSystem.GameSetupSystem, "Boost stats bot class definition asset was NOT loaded." );
				return;
			}

			CollectionUtil.ForEach<BoostStatBotClassDefinition>( m_boostBotClassMapping.Mapping, delegate(BoostStatBotClassDefinition bcd) 
			{
				// Verify failures are only logged; the definition stays in the mapping and is
				// still used.
				if ( !bcd.Verify() )
				{
					Logger.Error( ELogProgressionSystem.GameSetupSystem, "Boost stats bot class definition {0}: fields don't add up to 100%", (object)bcd.Type );
				}
			} );
		}
	}
}
