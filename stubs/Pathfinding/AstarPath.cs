// Stand-in for the A* Pathfinding Project: the scene's AstarPath object and its graphs, looked up by the
// game by name or by guid. The game's files call nothing else of the library; its other types are only
// named by the game's declarations.
using System;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    /// <summary>The AstarPath of the loaded scene (the last one awoken).</summary>
    public static AstarPath active;

    public Pathfinding.NavGraph[] graphs = new Pathfinding.NavGraph[0];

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
    public class NavGraph
    {
        public string name;
        public Util.Guid guid;
    }
}

namespace Pathfinding.Util
{
    /// <summary>A graph's guid, parsed from its text form.</summary>
    public struct Guid : IEquatable<Guid>
    {
        private readonly System.Guid value;

        public Guid(System.Guid value)
        {
            this.value = value;
        }

        /// <summary>Throws FormatException for text that is not a guid.</summary>
        public static Guid Parse(string text)
        {
            return new Guid(System.Guid.Parse(text));
        }

        public bool Equals(Guid other) { return value == other.value; }

        public override bool Equals(object obj) { return obj is Guid && Equals((Guid)obj); }

        public override int GetHashCode() { return value.GetHashCode(); }

        public static bool operator ==(Guid a, Guid b) { return a.value == b.value; }

        public static bool operator !=(Guid a, Guid b) { return a.value != b.value; }

        public override string ToString() { return value.ToString(); }
    }
}
