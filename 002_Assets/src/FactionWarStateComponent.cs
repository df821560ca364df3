/*
 * Property container that holds the current faction war stage, marked for syncing to others.
 */
using PropertySystem;

using uLink;

public class FactionWarStateComponent : PropertyContainerComponent {
    [SyncedProperty(PropertySync.syncOthers)]
    public FactionWarStage currentStage = null;
}
