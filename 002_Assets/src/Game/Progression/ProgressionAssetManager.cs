/*
 * Loads levelling and XP assets from Unity Resources, caches per-level XP figures and answers
 * progression queries about them. Init is the single setup path: it creates the per-type XP lists,
 * loads levelling assets, fills the lists from each asset's levels, then builds the section-type
 * map and loads XP assets. Queries that take a ProgressionOwner map it to a LevellingAssetType
 * first and treat LevellingAssetType.None as "nothing to report". Most lookups log and return 0 or
 * leave output empty on invalid input, so 0 doubles as the failure value.
 */
namespace Game.Progression
{
    using Game.Progression.LevellingData;
    using Game.Progression.Assets;
    using Logging;
    using System;
    using System.Collections.Generic;
    using WelreLia;
    using UnityEngine;

    /// <summary>
    /// Reached only through Instance because the constructor is private, so one shared cache of
    /// assets and XP tables serves every caller.
    /// </summary>
    public class ProgressionAssetManager
    {
        /// <summary>
        /// XP assets keyed by their ProgressionXPType; GetXPValue reaches them through m_xpTypes.
        /// </summary>
        private Dictionary<ProgressionXPType, XPAsset> m_xpAssetList;
        /// <summary>
        /// Levelling assets keyed by LevellingAssetType; holds at most one asset per type because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<LevellingAssetType, LevellingAsset> m_levellingAssetList;
        /// <summary>
        /// Maps the System.Type that UidUtils reports for a uid's section to the ProgressionXPType
        /// that names that section, so GetXPValue can pick an XP asset from any uid.
        /// </summary>
        private Dictionary<System.Type, ProgressionXPType> m_xpTypes;
        /// <summary>
        /// Per levelling type, the cumulative XP needed to reach each level index, kept as running
        /// sums of m_levelRequiredXPInfo.
        /// </summary>
        private Dictionary<LevellingAssetType, List<int>> m_levelTotalXPInfo;
        /// <summary>
        /// Per levelling type, the XP each level index needs on its own; ModifyCachedXPValues
        /// rebuilds m_levelTotalXPInfo from it.
        /// </summary>
        private Dictionary<LevellingAssetType, List<int>> m_levelRequiredXPInfo;
        /// <summary>
        /// Created lazily by Instance on first access.
        /// </summary>
        private static ProgressionAssetManager m_instance = null;

        private ProgressionAssetManager()
        {
            // Loading happens in the constructor, so the first use of Instance pays for all
            // Resources loads.
            this.Init();
        }

        /// <summary>
        /// Replaces one level's required XP and recomputes the cumulative totals from that level
        /// on, changing only the cached lists and not the asset. level must lie between 0 and the
        /// asset's ProgressionLevelCount minus one, or the list indexers throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int ModifyLevelTotalXPValue(int assetType, int level, int requiredXP)
        {
            int num = 0;
            if (!UidUtils.IsUidValid<int>(assetType))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.ModifyLevelInfoValues - Invalid UID passed as asset type.");
                return num;
            }
            // The int must fall in the LevellingAssetType uid section before the enum casts below
            // mean anything.
            if (!UidUtils.IsUidInSection<LevellingAssetType>(assetType))
            {
                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.ModifyLevelInfoValues - The UID '{0}' was not recognised as a valid levelling asset type.", new object[] { assetType.IntToHex() });
                return num;
            }
            LevellingAsset asset = null;
            List<int> list = null;
            List<int> list2 = null;
            // Each of the three lookups must succeed; a type with no loaded asset or no cached
            // lists leaves every cache untouched.
            if (!this.m_levellingAssetList.TryGetValue((LevellingAssetType) assetType, out asset))
            {
                return num;
            }
            if (!this.m_levelTotalXPInfo.TryGetValue((LevellingAssetType) assetType, out list))
            {
                return num;
            }
            if (!this.m_levelRequiredXPInfo.TryGetValue((LevellingAssetType) assetType, out list2))
            {
                return num;
            }
            // The lists are passed by ref, but the method only changes their contents, so the
            // dictionaries keep pointing at the same lists.
            return this.ModifyCachedXPValues(level, requiredXP, asset.ProgressionLevelCount, ref list2, ref list);
        }

        /// <summary>
        /// Collects Level plus one for every Commander level entry that has an UnlockPowerCoreSlot
        /// action. A level with two such actions shows up twice, in the order of
        /// ProgressionLevelList. The Commander asset must be loaded, because the indexer throws
        /// KeyNotFoundException otherwise.
        /// </summary>
        public List<int> RetrievePowerCoreUnlockLevels()
        {
            List<int> list = new List<int>();
            LevellingAsset asset = this.m_levellingAssetList[LevellingAssetType.Commander];
            using (IEnumerator<ProgressionLevelInfo> enumerator = asset.ProgressionLevelList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    using (IEnumerator<LevellingActionInfo> iterator2 = ((IEnumerable<LevellingActionInfo>) enumerator.Current.LevelingActions).GetEnumerator())
                    {
                        while (iterator2.MoveNext())
                        {
                            if (iterator2.Current.CommanderActionId == LevellingActionIdCommander.UnlockPowerCoreSlot)
                            {
                                list.Add(enumerator.Current.Level + 1);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Maps each power core type to Level plus one of the first Commander level entry that
        /// unlocks it. Any later entry for the same type is skipped by the ContainsKey check, which
        /// also stops Add from throwing on a duplicate key.
        /// </summary>
        public Dictionary<PowerCoreType, int> RetrievePowerCoreQualityUnlocks()
        {
            Dictionary<PowerCoreType, int> dictionary = new Dictionary<PowerCoreType, int>();
            LevellingAsset asset = this.m_levellingAssetList[LevellingAssetType.Commander];
            using (IEnumerator<ProgressionLevelInfo> enumerator = asset.ProgressionLevelList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    using (IEnumerator<LevellingActionInfo> iterator2 = ((IEnumerable<LevellingActionInfo>) enumerator.Current.LevelingActions).GetEnumerator())
                    {
                        while (iterator2.MoveNext())
                        {
                            PowerCoreType unlockPowerCoreType;
                            if (iterator2.Current.CommanderActionId == LevellingActionIdCommander.UnlockPowerCoreType)
                            {
                                unlockPowerCoreType = iterator2.Current.UnlockPowerCoreType;
                                if (dictionary.ContainsKey(unlockPowerCoreType))
                                {
                                    continue;
                                }
                                dictionary.Add(unlockPowerCoreType, enumerator.Current.Level + 1);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Checks that the raw int is a valid uid in the LevellingAssetType section, then hands off
        /// to the typed overload.
        /// </summary>
        public int GetLevelTotalXPValue(int assetType, int level)
        {
            if (!UidUtils.IsUidValid<int>(assetType))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelTotalXPValue - Invalid UID passed as asset type.");
                return 0;
            }
            if (!UidUtils.IsUidInSection<LevellingAssetType>(assetType))
            {
                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelTotalXPValue - The asset type '{0}' is not part of the LevellingAssetType enumeration.", new object[] { assetType.IntToHex() });
                return 0;
            }
            return this.GetLevelTotalXPValue((LevellingAssetType) assetType, level);
        }

        /// <summary>
        /// Reads the cumulative XP for a zero-based level index. For example, with per-level
        /// requirements 100, 150, 200 the cached totals are 100, 250, 450, so level 1 returns 250.
        /// A level at or beyond the list count logs and returns 0.
        /// </summary>
        public int GetLevelTotalXPValue(LevellingAssetType assetType, int level)
        {
            if (!UidUtils.IsUidValid<LevellingAssetType>(assetType))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelTotalXPValue - Invalid UID passed as asset type.");
                return 0;
            }
            List<int> list = null;
            if (!this.m_levelTotalXPInfo.TryGetValue(assetType, out list))
            {
                return 0;
            }
            if (level >= list.Count)
            {
                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelTotalXPValue - The requested level is '{0}' but the total number of levels for this levelling asset is '{1}'.", new object[] { level, list.Count });
                return 0;
            }
            return list[level];
        }

        /// <summary>
        /// Returns the asset's LevelCap minus one, so a cap of 30 gives 29 and matches the
        /// zero-based level indices used by the XP lookups. Returns 0 for an invalid owner, an
        /// owner with no levelling type, or a type with no loaded asset.
        /// </summary>
        public int GetLevelCap(Game.Progression.ProgressionOwner owner)
        {
            if (!UidUtils.IsUidValid<Game.Progression.ProgressionOwner>(owner))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelCap - Invalid UID passed as progression data owner.");
                return 0;
            }
            LevellingAssetType levellingAssetType = this.GetLevellingAssetType(owner);
            int num = 0;
            if (levellingAssetType != LevellingAssetType.None)
            {
                LevellingAsset asset = null;
                if (this.m_levellingAssetList.TryGetValue(levellingAssetType, out asset))
                {
                    num = asset.LevelCap - 1;
                }
            }
            return num;
        }

        /// <summary>
        /// Fills actions with a copy of the level's LevelingActions and creates the list if the
        /// caller passes null. When the owner is invalid or maps to None, the caller's list is left
        /// exactly as it was; in every other case it is emptied first, so a failed level lookup
        /// leaves it empty.
        /// </summary>
        public void GetLevellingActionList(Game.Progression.ProgressionOwner owner, int level, ref List<LevellingActionInfo> actions)
        {
            if (!UidUtils.IsUidValid<Game.Progression.ProgressionOwner>(owner))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevellingActionList - Invalid UID passed as progression data owner.");
            }
            else
            {
                LevellingAssetType levellingAssetType = this.GetLevellingAssetType(owner);
                if (levellingAssetType != LevellingAssetType.None)
                {
                    if (actions == null)
                    {
                        actions = new List<LevellingActionInfo>();
                    }
                    else
                    {
                        actions.Clear();
                    }
                    LevellingAsset asset = null;
                    if (this.m_levellingAssetList.TryGetValue(levellingAssetType, out asset))
                    {
                        ProgressionLevelInfo levelInfo = null;
                        if (asset.GetProgressionLevelInfo(level, ref levelInfo))
                        {
                            LevellingActionInfo[] levelingActions = levelInfo.LevelingActions;
                            for (int i = 0; i < levelingActions.Length; i++)
                            {
                                actions.Add(levelingActions[i]);
                            }
                        }
                        else
                        {
                            Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevellingActionList - Failed to retrieve the levelling data for level {0}.", new object[] { level });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Owner-based entry point: unknown owners map to None and return 0 without logging.
        /// </summary>
        public int GetLevelTotalXPValue(Game.Progression.ProgressionOwner owner, int level)
        {
            if (!UidUtils.IsUidValid<Game.Progression.ProgressionOwner>(owner))
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "ProgressionAssetManager.GetLevelTotalXPValue - Invalid UID passed as progression data owner.");
                return 0;
            }
            LevellingAssetType levellingAssetType = this.GetLevellingAssetType(owner);
            int num = 0;
            if (levellingAssetType != LevellingAssetType.None)
            {
                num = this.GetLevelTotalXPValue(levellingAssetType, level);
            }
            return num;
        }

        /// <summary>
        /// Only Commander and Bot have levelling assets; any other owner value gives None.
        /// </summary>
        private LevellingAssetType GetLevellingAssetType(Game.Progression.ProgressionOwner owner)
        {
            LevellingAssetType none = LevellingAssetType.None;
            if (owner == Game.Progression.ProgressionOwner.Commander)
            {
                none = LevellingAssetType.Commander;
            }
            else if (owner == Game.Progression.ProgressionOwner.Bot)
            {
                none = LevellingAssetType.Bot;
            }
            return none;
        }

        /// <summary>
        /// Resolves the uid's section type to a ProgressionXPType, then asks that XP asset for the
        /// uid's value. Returns 0 when the section has no XP type or no XP asset was loaded for it.
        /// </summary>
        public int GetXPValue(int uid)
        {
            int num = 0;
            System.Type uidSectionType = UidUtils.GetUidSectionType(uid);
            ProgressionXPType type;
            // m_xpTypes is filled only by InitXPTypes, which Init calls; this null check guards
            // the lookup before that has run.
            if ((this.m_xpTypes != null) && this.m_xpTypes.TryGetValue(uidSectionType, out type))
            {
                XPAsset asset = null;
                if (this.m_xpAssetList.TryGetValue(type, out asset))
                {
                    num = asset.GetXPValue(uid);
                }
            }
            return num;
        }

        /// <summary>
        /// Builds the map from each ProgressionXPType's own section type, found through its name
        /// string, back to the element. Two elements that resolve to the same System.Type make Add
        /// throw ArgumentException.
        /// </summary>
        private void InitXPTypes()
        {
            this.m_xpTypes = new Dictionary<System.Type, ProgressionXPType>();
            ProgressionXPType[] uidSectionElements = UidUtils.GetUidSectionElements<ProgressionXPType>();
            for (int i = 0; i < uidSectionElements.Length; i++)
            {
                System.Type uidSectionType = UidUtils.GetUidSectionType(uidSectionElements[i].ToString());
                this.m_xpTypes.Add(uidSectionType, uidSectionElements[i]);
            }
        }

        private void LoadLevellingAssets()
        {
            // Resources.LoadAll returns every LevellingAsset under that Resources folder, and the
            // conversion below narrows each one with an as cast.
            UnityEngine.Object[] objArray = Resources.LoadAll("Progression/LevellingAssets", typeof(LevellingAsset));
            LevellingAsset[] assetArray = Array.ConvertAll<UnityEngine.Object, LevellingAsset>(objArray, new Converter<UnityEngine.Object, LevellingAsset>(ProgressionAssetManager.GetLevellingAssetObject));
            if (assetArray != null)
            {
                Logger.DebugFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "Loaded levelling asset array, size: {0}", new object[] { assetArray.Length });
                for (int i = 0; i < assetArray.Length; i++)
                {
                    // An asset with an invalid or out-of-section type is logged and skipped, so it
                    // is neither cached nor given XP lists.
                    if (UidUtils.IsUidValid<LevellingAssetType>(assetArray[i].LevellingAssetType) && UidUtils.IsUidInSection<LevellingAssetType>(assetArray[i].LevellingAssetType))
                    {
                        Logger.InfoFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "Processing levelling asset: {0}", new object[] { assetArray[i].LevellingAssetType.GetFullUidName() });
                        // A second asset with the same LevellingAssetType makes Add throw
                        // ArgumentException and stops the load partway.
                        this.m_levellingAssetList.Add(assetArray[i].LevellingAssetType, assetArray[i]);
                    }
                    else
                    {
                        Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The levelling assets have not been populated correctly.");
                    }
                }
            }
            else
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The levelling asset array was NOT loaded.");
            }
        }

        private static LevellingAsset GetLevellingAssetObject(UnityEngine.Object obj)
        {
            return (obj as LevellingAsset);
        }

        private static XPAsset GetXPAssetObject(UnityEngine.Object obj)
        {
            return (obj as XPAsset);
        }

        /// <summary>
        /// Init calls this to fill m_xpAssetList.
        /// </summary>
        private void LoadXPAssets()
        {
            // Same load pattern as LoadLevellingAssets, applied to XPAsset objects under the XP
            // assets folder.
            UnityEngine.Object[] objArray = Resources.LoadAll("Progression/XPAssets", typeof(XPAsset));
            XPAsset[] assetArray = Array.ConvertAll<UnityEngine.Object, XPAsset>(objArray, new Converter<UnityEngine.Object, XPAsset>(ProgressionAssetManager.GetXPAssetObject));
            if (assetArray != null)
            {
                Logger.DebugFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "Loaded XP asset array, size: {0}", new object[] { assetArray.Length });
                for (int i = 0; i < assetArray.Length; i++)
                {
                    if (UidUtils.IsUidValid<ProgressionXPType>(assetArray[i].ProgressionXPType) && UidUtils.IsUidInSection<ProgressionXPType>(assetArray[i].ProgressionXPType))
                    {
                        Logger.DebugFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "Processing XP asset: {0}", new object[] { assetArray[i].ProgressionXPType.GetFullUidName() });
                        // Add throws ArgumentException if two XP assets share a ProgressionXPType.
                        this.m_xpAssetList.Add(assetArray[i].ProgressionXPType, assetArray[i]);
                    }
                    else
                    {
                        Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The XP assets have not been populated correctly.");
                    }
                }
            }
            else
            {
                Logger.Error<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The XP asset array was NOT loaded.");
            }
        }

        /// <summary>
        /// Writes requiredXP at level, then rebuilds running totals from level to levelCount minus
        /// one, starting from the total of the level below. With required 100, 150, 200 and totals
        /// 100, 250, 450, setting level 1 to 50 gives totals 100, 150, 350. Both lists must hold at
        /// least levelCount entries.
        /// </summary>
        private int ModifyCachedXPValues(int level, int requiredXP, int levelCount, ref List<int> requiredXPList, ref List<int> totalXPList)
        {
            int num = 0;
            requiredXPList[level] = requiredXP;
            int num2 = 0;
            if (level > 0)
            {
                num2 = totalXPList[level - 1];
            }
            for (int i = level; i < levelCount; i++)
            {
                totalXPList[i] = num2 + requiredXPList[i];
                num2 = totalXPList[i];
            }
            return num;
        }

        /// <summary>
        /// Recreates every cache, so calling it again discards earlier data and reloads from
        /// Resources.
        /// </summary>
        public void Init()
        {
            this.m_xpAssetList = new Dictionary<ProgressionXPType, XPAsset>();
            this.m_levellingAssetList = new Dictionary<LevellingAssetType, LevellingAsset>();
            this.m_levelTotalXPInfo = new Dictionary<LevellingAssetType, List<int>>();
            this.m_levelRequiredXPInfo = new Dictionary<LevellingAssetType, List<int>>();
            // A pair of empty lists is made for every LevellingAssetType before loading, because
            // UpdateLevellingValues only fills lists that already exist.
            LevellingAssetType[] uidSectionElements = UidUtils.GetUidSectionElements<LevellingAssetType>();
            for (int i = 0; i < uidSectionElements.Length; i++)
            {
                this.m_levelTotalXPInfo.Add(uidSectionElements[i], new List<int>());
                this.m_levelRequiredXPInfo.Add(uidSectionElements[i], new List<int>());
            }
            this.LoadLevellingAssets();
            // Must run after LoadLevellingAssets, since it walks the loaded assets to fill the XP
            // lists.
            this.UpdateLevellingValues();
            // The XP setup does not depend on the levelling data above.
            this.InitXPTypes();
            this.LoadXPAssets();
        }

        /// <summary>
        /// For each loaded levelling asset, pads both cached lists with zeros up to
        /// ProgressionLevelCount, then feeds every level's RequiredXP through ModifyCachedXPValues.
        /// Each call redoes the running totals from that level on, so once the last level is
        /// processed the totals are complete.
        /// </summary>
        private void UpdateLevellingValues()
        {
            if ((this.m_levellingAssetList != null) && (this.m_levellingAssetList.Count > 0))
            {
                using (Dictionary<LevellingAssetType, LevellingAsset>.ValueCollection.Enumerator enumerator = this.m_levellingAssetList.Values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        List<int> list = null;
                        if (!this.m_levelRequiredXPInfo.TryGetValue(enumerator.Current.LevellingAssetType, out list))
                        {
                            Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The levelling asset with type '{0}' could not be found in the cached level required XP dictionary.", new object[] { enumerator.Current.LevellingAssetType.GetFullUidName() });
                        }
                        else
                        {
                            // Padding keeps the later index writes in range; lists that are
                            // already long enough are not trimmed.
                            if (list.Count < enumerator.Current.ProgressionLevelCount)
                            {
                                for (int i = list.Count; i < enumerator.Current.ProgressionLevelCount; i++)
                                {
                                    list.Add(0);
                                }
                            }
                            List<int> list2 = null;
                            if (!this.m_levelTotalXPInfo.TryGetValue(enumerator.Current.LevellingAssetType, out list2))
                            {
                                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.AssetLoading, "The levelling asset with type '{0}' could not be found in the cached level total XP dictionary.", new object[] { enumerator.Current.LevellingAssetType.GetFullUidName() });
                            }
                            else
                            {
                                if (list2.Count < enumerator.Current.ProgressionLevelCount)
                                {
                                    for (int j = list2.Count; j < enumerator.Current.ProgressionLevelCount; j++)
                                    {
                                        list2.Add(0);
                                    }
                                }
                                for (int k = 0; k < enumerator.Current.ProgressionLevelCount; k++)
                                {
                                    ProgressionLevelInfo levelInfo = null;
                                    // A level whose info cannot be read keeps 0 as its required XP
                                    // and adds nothing to the totals after it.
                                    if (enumerator.Current.GetProgressionLevelInfo(k, ref levelInfo))
                                    {
                                        this.ModifyCachedXPValues(k, levelInfo.RequiredXP, enumerator.Current.ProgressionLevelCount, ref list, ref list2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the rewards of Commander level entries whose list index is greater than
        /// previousLevel and at most currentLevel. For example, previousLevel 2 and currentLevel 4
        /// take indices 3 and 4. The position in ProgressionLevelList is used, not each entry's
        /// Level field. The Commander asset must be loaded, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public LevelUpResult BuildLevelUpList(int previousLevel, int currentLevel)
        {
            LevelUpResult data = new LevelUpResult();
            data.currentLevel = currentLevel;
            LevellingAsset asset = this.m_levellingAssetList[LevellingAssetType.Commander];
            int num = 0;
            foreach (ProgressionLevelInfo info in asset.ProgressionLevelList)
            {
                // Stops once past currentLevel, so later levels are never read.
                if (num > currentLevel)
                {
                    break;
                }
                if (num > previousLevel)
                {
                    foreach (LevellingActionInfo info2 in info.LevelingActions)
                    {
                        switch (info2.CommanderActionId)
                        {
                            case LevellingActionIdCommander.StatPoint:
                                data.statPointsUnlocked += info2.StatPointCount;
                                break;

                            case LevellingActionIdCommander.UnlockPowerCoreSlot:
                                data.powerCoreExpandedCount += info2.UnlockPowerCoreSlotCount;
                                break;

                            case LevellingActionIdCommander.UnlockPowerCoreType:
                                // Overwritten rather than summed, so when several levels in range
                                // unlock a type, the last one in list order wins.
                                data.powerCoreType = info2.UnlockPowerCoreType;
                                break;

                            case LevellingActionIdCommander.RelicAward:
                                data.relicsAwarded += info2.RelicReward;
                                break;
                        }
                    }
                }
                num++;
            }
            return data;
        }

        /// <summary>
        /// Creates the manager on first access, which runs Init and loads all assets at that
        /// moment.
        /// </summary>
        public static ProgressionAssetManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ProgressionAssetManager();
                }
                return m_instance;
            }
        }
    }
}
