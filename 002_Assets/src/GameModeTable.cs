/*
 * Keeps the game modes with per-entry staging and minimal-build settings, plus named default and
 * tutorial modes per faction. GameModes projects the list to just the modes, building a new array
 * on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameModeTable : MonoBehaviour
{
    public List<GameModeItem> gameModesItems;

    /// <summary>
    /// A null list makes Select throw, and a null item throws when its gameMode is read.
    /// </summary>
    public GameModeImpl[] GameModes => this.gameModesItems.Select<GameModeItem, GameModeImpl>(item => item.gameMode).ToArray();

    public GameModeImpl entryPointGameMode;
    public GameModeImpl autobotDefaultGameMode;
    public GameModeImpl decepticonDefaultGameMode;
    public GameModeImpl autobotDefaultTutorialGameMode;
    public GameModeImpl decepticonDefaultTutorialGameMode;

    [Serializable]
    public class GameModeItem
    {
        public GameModeItem(GameModeImpl gameMode)
        {
            this.gameMode = gameMode;
            // New items start with no staging target and outside the minimal build.
            this.stagingTarget = StagingTarget.None;
            this.includeInMinimalBuild = false;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as GameModeItem);
        }

        public bool Equals(GameModeItem item)
        {
            if (item == null)
            {
                return false;
            }
            // Value equality over all three fields, so two items wrapping the same mode but staged
            // differently are not equal.
            return this.gameMode == item.gameMode && this.stagingTarget == item.stagingTarget && this.includeInMinimalBuild == item.includeInMinimalBuild;
        }

        /// <summary>
        /// Reads gameMode.GetHashCode directly, so a null gameMode throws here.
        /// </summary>
        public override int GetHashCode() => this.gameMode.GetHashCode() ^ this.stagingTarget.GetHashCode() ^ this.includeInMinimalBuild.GetHashCode();

        /// <summary>
        /// Copies the three fields as they stand, without copying anything they refer to.
        /// </summary>
        public GameModeItem ShallowCopy() => (GameModeItem)this.MemberwiseClone();

        public GameModeImpl gameMode;
        public StagingTarget stagingTarget;
        public bool includeInMinimalBuild;
    }
}
