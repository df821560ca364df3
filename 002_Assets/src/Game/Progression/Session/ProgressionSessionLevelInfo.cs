/*
 * Holds a zero-based level index and its XP figure, with constructors and CopyDataFrom overloads
 * that copy from another instance or from ProgressionSessionLevelSyncData. SyncDataTo writes the
 * pair back into sync data, creating the target when it is null. IsLevelCap treats Level 0 as the
 * cap marker, and ProgressionSessionInfo.HasReachedLevelCap relies on it.
 */
namespace Game.Progression.Session
{
    using System.Runtime.CompilerServices;

    public class ProgressionSessionLevelInfo
    {
        public ProgressionSessionLevelInfo()
        {
            this.ResetData();
        }

        public ProgressionSessionLevelInfo(int level, int levelXP)
        {
            this.Level = level;
            this.LevelXP = levelXP;
        }

        public ProgressionSessionLevelInfo(ProgressionSessionLevelInfo other)
        {
            this.Level = other.Level;
            this.LevelXP = other.LevelXP;
        }

        public ProgressionSessionLevelInfo(ProgressionSessionLevelSyncData syncData)
        {
            this.Level = syncData.Level;
            this.LevelXP = syncData.LevelXP;
        }

        public void CopyDataFrom(ProgressionSessionLevelInfo other)
        {
            this.Level = other.Level;
            this.LevelXP = other.LevelXP;
        }

        public void CopyDataFrom(ProgressionSessionLevelSyncData syncData)
        {
            this.Level = syncData.Level;
            this.LevelXP = syncData.LevelXP;
        }

        public void ResetData()
        {
            this.Level = 0;
            this.LevelXP = 0;
        }

        /// <summary>
        /// Creates the sync object when the caller passes null, so callers can hand in an empty
        /// reference and get back a filled one.
        /// </summary>
        public void SyncDataTo(ref ProgressionSessionLevelSyncData syncData)
        {
            if (syncData == null)
            {
                syncData = new ProgressionSessionLevelSyncData();
            }
            syncData.Level = this.Level;
            syncData.LevelXP = this.LevelXP;
        }

        public override string ToString()
        {
            // Shows Level plus one, so a stored Level of 4 reads "Level: 5".
            return string.Format("Level: {0} (required XP: {1:#,0})", this.Level + 1, this.LevelXP);
        }

        public int Level { get; set; }

        public int LevelXP { get; set; }

        public bool IsLevelCap
        {
            get
            {
                // True only when Level is 0, which the session code reads from NextLevelInfo as
                // reaching the cap.
                return (this.Level == 0);
            }
        }
    }
}
