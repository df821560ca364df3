/*
 * Serializable faction war state: a stage id plus named counters holding each faction's values, a
 * scale and a swingometer value, all marked for syncing to others.
 */
using System;

using PropertySystem;

using uLink;

[Serializable]
public class FactionWarStage
{
    [SyncedProperty(PropertySync.syncOthers)]
    public int stageId = 0;

    [SyncedProperty(PropertySync.syncOthers)]
    public FactionWarCounter[] counterValues = new FactionWarCounter[0];
}

[Serializable]
public class FactionWarCounter
{
    [SyncedProperty(PropertySync.syncOthers)]
    public string type;
    [SyncedProperty(PropertySync.syncOthers)]
    public int autobotValue;
    [SyncedProperty(PropertySync.syncOthers)]
    public int decepticonValue;
    [SyncedProperty(PropertySync.syncOthers)]
    public double scaleValue;
    [SyncedProperty(PropertySync.syncOthers)]
    public double swingometerValue;
}
