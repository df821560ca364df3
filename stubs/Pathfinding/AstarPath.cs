// Stand-in for the A* Pathfinding Project: the scene's AstarPath object and its graphs, looked up by the
// game by name or by guid. The game's files call nothing else of the library; its other types are only
// named by the game's declarations.
using System;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    /// <summary>The AstarPath of the loaded scene (the last one awoken).</summary>
    public static AstarPath active;

    public Pathfinding.Cdz[] graphs = new Pathfinding.Cdz[0];

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }
}

namespace Pathfinding
{
    /// <summary>A graph: its name and guid.</summary>
    public class Cdz
    {
        public string name;
        public Ccbb guid;
    }

    /// <summary>A graph's guid, parsed from its text form.</summary>
    public struct Ccbb : IEquatable<Ccbb>
    {
        private readonly Guid value;

        public Ccbb(Guid value)
        {
            this.value = value;
        }

        /// <summary>Throws FormatException for text that is not a guid.</summary>
        public static Ccbb Parse(string text)
        {
            return new Ccbb(Guid.Parse(text));
        }

        public bool Equals(Ccbb other) { return value == other.value; }

        public override bool Equals(object obj) { return obj is Ccbb && Equals((Ccbb)obj); }

        public override int GetHashCode() { return value.GetHashCode(); }

        public static bool operator ==(Ccbb a, Ccbb b) { return a.value == b.value; }

        public static bool operator !=(Ccbb a, Ccbb b) { return a.value != b.value; }

        public override string ToString() { return value.ToString(); }
    }
}
