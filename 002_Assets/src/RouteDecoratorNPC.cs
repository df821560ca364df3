/*
 * Stores per-marker NPC behaviour for a Route: radius, detect range, flag bits and timed action
 * stages. Entries are keyed by marker index. Insert and Remove add or drop entries. InsertedMarker
 * and RemovedMarker shift indices so that entries stay on the same marker after the route's marker
 * list changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent(typeof(Route))]
public class RouteDecoratorNPC : RouteDecoratorBase
{
    [Serializable]
    public class Data
    {
        [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
        public enum Flags
        {
            WaitForever = 1,
            IgnoreTargets = 2,
            ChangeToWalk = 4,
            ChangeToRun = 8,
            LeaveRoute = 16,
            LoopStages = 32
        }

        [Serializable]
        public class Stage
        {
            [talneria.ObjectiveId]
            public int uidAction;
            public float delay;
        }

        

        public int markerIndex;
        public float radius;
        public float detectRange;
        public Flags flags;
        public Stage[] stages;

        public Data(int index)
        {
            this.markerIndex = index;
        }

        /// <summary>
        /// True only when every requested bit is set. With flags ChangeToRun|LeaveRoute (24),
        /// testing 16 gives true and testing 16|32 gives false.
        /// </summary>
        public bool TestFlags(Flags flagsToTest)
        {
            return (this.flags & flagsToTest) == flagsToTest;
        }
    }

    public List<Data> data;

    public override void Remove(int index)
    {
        List<Data> garbage = new List<Data>();
        foreach (Data dataPoint in this.data)
        {
            if (dataPoint.markerIndex == index)
            {
                garbage.Add(dataPoint);
            }
        }

        foreach (Data d in garbage)
        {
            this.data.Remove(d);
        }
    }

    public override void Insert(int markIndex)
    {
        this.data.Add(new Data(markIndex));
    }

    /// <summary>
    /// Shifts entries at or after the new marker up by one: inserting at 2 moves entries for
    /// markers 2 and 3 to 3 and 4.
    /// </summary>
    public override void InsertedMarker(int idx)
    {
        foreach (Data d in data)
        {
            if (d.markerIndex >= idx) d.markerIndex++;
        }
    }

    /// <summary>
    /// Entries for the removed marker itself are decremented too, so call Remove for that marker
    /// first, or its entries move onto the previous marker.
    /// </summary>
    public override void RemovedMarker(int idx)
    {
        foreach (Data d in data)
        {
            if (d.markerIndex >= idx) d.markerIndex--;
        }
    }

    /// <summary>
    /// The loop does not stop at the first match, so with duplicate entries the last one's position
    /// is returned. It returns -1 when no entry matches.
    /// </summary>
    public override int GetIndex(int markerIdx)
    {
        int foundIdx = -1;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].markerIndex == markerIdx)
            {
                foundIdx = i;
            }
        }

        return foundIdx;
    }

    public override void Sort()
    {
        data.Sort((Data a, Data b) => { return a.markerIndex.CompareTo(b.markerIndex); });
    }
}
