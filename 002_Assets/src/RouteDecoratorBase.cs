/*
 * Abstract base for per-marker route data, declaring how subclasses add, remove, renumber, find
 * and sort entries as markers change.
 */
using System;

public abstract class RouteDecoratorBase : UnityEngine.MonoBehaviour
{
    [Serializable]
    public class DataBase
    {
        public int markerIdx;
        public DataBase(int index)
        {
            this.markerIdx = index;
        }
    }
    #region Abstract

    public abstract void Remove(int index);
    public abstract void Insert(int index);
    public abstract void InsertedMarker(int index);
    public abstract void RemovedMarker(int index);
    public abstract int GetIndex(int markerIdx);
    public abstract void Sort();

    #endregion
}
