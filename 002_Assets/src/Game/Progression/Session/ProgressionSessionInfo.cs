/*
 * Keeps a client-side view of one progression session's XP and level gains for the commander or a
 * single bot, filled from sync data. The public CopyDataFrom takes a container, copies the
 * commander's data into this object and rebuilds BotSessionInfo with one fresh child object per
 * bot entry. Properties have private setters, so only InitClientData and the CopyDataFrom methods
 * change state. The private copy checks that the owner and bot id match before writing, and
 * changes nothing if they don't.
 */
namespace Game.Progression.Session
{
    using Game.Progression;
    using Logging;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using WelreLia;

    public class ProgressionSessionInfo
    {
        /// <summary>
        /// A valid bot uid makes this a bot's session; any other value, such as an unset id, makes
        /// it the commander's.
        /// </summary>
        public ProgressionSessionInfo(Bot botId)
        {
            Game.Progression.ProgressionOwner owner;
            if (UidUtils.IsUidValid<Bot>(botId))
            {
                owner = Game.Progression.ProgressionOwner.Bot;
            }
            else
            {
                owner = Game.Progression.ProgressionOwner.Commander;
            }
            this.InitClientData(owner, botId);
        }

        /// <summary>
        /// Intended for the commander-owned object: the container's commander data must have a
        /// Commander owner, or the owner check logs an error and leaves the commander fields
        /// unchanged. The bot list is still cleared and rebuilt either way.
        /// </summary>
        public void CopyDataFrom(ProgressionSessionSyncDataContainer container)
        {
            this.UpdateId = container.SyncDataUpdateId;
            this.CopyDataFrom(container.CommanderSyncData);
            this.BotSessionInfo.Clear();
            foreach (ProgressionSessionSyncData data in container.BotSyncData)
            {
                // Each child is built from the bot id in the sync data, so its owner and bot id
                // always pass its own copy check.
                ProgressionSessionInfo item = new ProgressionSessionInfo(data.BotId);
                item.CopyDataFrom(data);
                this.BotSessionInfo.Add(item);
            }
        }

        private void CopyDataFrom(ProgressionSessionSyncData syncData)
        {
            if (this.ProgressionDataOwner != syncData.ProgressionDataOwner)
            {
                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.Session, "Trying to copy the session sync data for '{0}', but the sync data owner is '{1}'.", new object[] { this.ProgressionDataOwner.GetFullUidName(), syncData.ProgressionDataOwner.GetFullUidName() });
            }
            else if (UidUtils.IsUidValid<Bot>(this.BotId) && (this.BotId != syncData.BotId))
            {
                Logger.ErrorFormat<ELogProgressionSystem>(ELogProgressionSystem.Session, "Trying to copy the session sync data for the bot with ID '{0}', but the bot that owns the sync data has ID '{1}'.", new object[] { this.BotId.GetFullUidName(), syncData.BotId.GetFullUidName() });
            }
            else
            {
                this.IsSessionActive = syncData.IsSessionActive;
                this.StartXP = syncData.StartXP;
                this.CurrentXP = syncData.CurrentXP;
                this.EndXP = syncData.EndXP;
                // Earned XP is measured to EndXP once the session is over and to CurrentXP while
                // it runs. With StartXP 1000, CurrentXP 1400 and EndXP 1600, an active session
                // reports 400 and an ended one 600.
                if (!this.IsSessionActive)
                {
                    this.TotalXPEarned = this.EndXP - this.StartXP;
                }
                else
                {
                    this.TotalXPEarned = this.CurrentXP - this.StartXP;
                }
                // Copies into the existing level-info objects instead of replacing them, so
                // references obtained earlier see the new values.
                this.StartLevelInfo.CopyDataFrom(syncData.StartLevelInfo);
                this.NextLevelInfo.CopyDataFrom(syncData.NextLevelInfo);
                this.SessionLevelGainCount = syncData.SessionLevelGainCount;
                // SessionLevelGainHistory is cleared and rebuilt from the sync data on every copy.
                this.SessionLevelGainHistory.Clear();
                // The history is filled from the sync list, not from the count, so the two can
                // differ. The indexing in HasReachedLevelCap and GetCurrentLevelInfo needs at
                // least SessionLevelGainCount entries.
                if (this.SessionLevelGainCount != 0)
                {
                    foreach (ProgressionSessionLevelSyncData data in syncData.SessionLevelGainHistory)
                    {
                        this.SessionLevelGainHistory.Add(new ProgressionSessionLevelInfo(data));
                    }
                }
            }
        }

        /// <summary>
        /// The cap is reached when NextLevelInfo.IsLevelCap is true, meaning its Level is 0.
        /// levelInfo then receives a copy of the latest level: the last gained entry, or the start
        /// level if nothing was gained. It stays null when the cap is not reached.
        /// </summary>
        public bool HasReachedLevelCap(out ProgressionSessionLevelInfo levelInfo)
        {
            levelInfo = null;
            bool flag = false;
            if (this.NextLevelInfo.IsLevelCap)
            {
                if (this.SessionLevelGainCount == 0)
                {
                    levelInfo = new ProgressionSessionLevelInfo(this.StartLevelInfo);
                }
                else
                {
                    levelInfo = new ProgressionSessionLevelInfo(this.SessionLevelGainHistory[this.SessionLevelGainCount - 1]);
                }
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Returns a copy of the start level when no levels were gained, otherwise a copy of the
        /// entry at SessionLevelGainCount minus one, so the caller cannot change this object's
        /// state through it.
        /// </summary>
        public void GetCurrentLevelInfo(out ProgressionSessionLevelInfo levelInfo)
        {
            levelInfo = null;
            if (this.SessionLevelGainCount == 0)
            {
                levelInfo = new ProgressionSessionLevelInfo(this.StartLevelInfo);
            }
            else
            {
                levelInfo = new ProgressionSessionLevelInfo(this.SessionLevelGainHistory[this.SessionLevelGainCount - 1]);
            }
        }

        /// <summary>
        /// Sets every value to zero or empty and allocates new lists and level infos, so the copy
        /// methods can write into them without null checks.
        /// </summary>
        protected void InitClientData(Game.Progression.ProgressionOwner owner, Bot botId)
        {
            this.UpdateId = 0;
            this.ProgressionDataOwner = owner;
            this.BotId = botId;
            this.IsSessionActive = false;
            this.StartXP = 0;
            this.CurrentXP = 0;
            this.EndXP = 0;
            this.TotalXPEarned = 0;
            this.StartLevelInfo = new ProgressionSessionLevelInfo();
            this.NextLevelInfo = new ProgressionSessionLevelInfo();
            this.SessionLevelGainCount = 0;
            this.SessionLevelGainHistory = new List<ProgressionSessionLevelInfo>();
            this.BotSessionInfo = new List<ProgressionSessionInfo>();
        }

        /// <summary>
        /// Builds a multi-line report with XP formatted as #,0, so 12345 prints with a group
        /// separator taken from the current culture. Each bot's report is appended after this
        /// object's block. Bot objects are built with an empty BotSessionInfo that nothing refills,
        /// so the recursion stops one level down.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("=========================================================================");
            builder.AppendFormat("Progression Owner: {0}", this.ProgressionDataOwner.GetFullUidName());
            builder.AppendLine();
            builder.AppendFormat("Bot ID: {0}", this.BotId.GetFullUidName());
            builder.AppendLine();
            builder.AppendLine("----------------------------------------------------------------------");
            builder.AppendFormat("Session in progress: {0}", this.IsSessionActive.ToString());
            builder.AppendLine();
            builder.AppendLine("----------------------------------------------------------------------");
            builder.AppendFormat("Session start XP: {0:#,0}", this.StartXP);
            builder.AppendLine();
            builder.AppendFormat("Session current XP: {0:#,0}", this.CurrentXP);
            builder.AppendLine();
            builder.AppendFormat("Session end XP: {0:#,0}", this.EndXP);
            builder.AppendLine();
            builder.AppendFormat("Session total XP earned: {0:#,0}", this.TotalXPEarned);
            builder.AppendLine();
            builder.AppendFormat("Session level start: {0}", this.StartLevelInfo.ToString());
            builder.AppendLine();
            builder.AppendFormat("Next level to achieve: {0}", this.NextLevelInfo.ToString());
            builder.AppendLine();
            builder.AppendLine("----------------------------------------------------------------------");
            builder.AppendFormat("Number of levels earned in session: {0}", this.SessionLevelGainCount);
            builder.AppendLine();
            if (this.SessionLevelGainCount != 0)
            {
                builder.AppendLine("Level gained details:");
                using (List<ProgressionSessionLevelInfo>.Enumerator enumerator = this.SessionLevelGainHistory.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        builder.AppendLine(enumerator.Current.ToString());
                    }
                }
            }
            // Only the commander's report states how many bots took part.
            if (this.ProgressionDataOwner == Game.Progression.ProgressionOwner.Commander)
            {
                builder.AppendLine("----------------------------------------------------------------------");
                builder.AppendFormat("Number of bots used in the session: {0}", this.BotSessionInfo.Count);
                builder.AppendLine();
            }
            builder.AppendLine("=========================================================================");
            builder.AppendLine();
            foreach (ProgressionSessionInfo botInfo in this.BotSessionInfo)
            {
                builder.Append(botInfo.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Set from the container's SyncDataUpdateId on each container copy and reset to 0 by
        /// InitClientData.
        /// </summary>
        public int UpdateId { get; private set; }

        public Game.Progression.ProgressionOwner ProgressionDataOwner { get; private set; }

        public Bot BotId { get; private set; }

        public bool IsSessionActive { get; private set; }

        public int StartXP { get; private set; }

        public int CurrentXP { get; private set; }

        public int EndXP { get; private set; }

        public int TotalXPEarned { get; private set; }

        public ProgressionSessionLevelInfo StartLevelInfo { get; private set; }

        public ProgressionSessionLevelInfo NextLevelInfo { get; private set; }

        public int SessionLevelGainCount { get; private set; }

        public List<ProgressionSessionLevelInfo> SessionLevelGainHistory { get; private set; }

        public List<ProgressionSessionInfo> BotSessionInfo { get; private set; }
    }
}
