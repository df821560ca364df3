// Stand-in for the A* Pathfinding Project: types the game's own declarations name (its pathfinding
// interfaces, delegates and the navmesh data in MovementMath) without calling any of their members.
namespace Pathfinding
{
    public class Path { }

    public class GraphNode { }

    public class GraphUpdateObject { }

    public class NNConstraint { }

    public struct NNInfo { }

    public struct GraphHitInfo { }

    public class BBTree { }

    public struct Int3 { }

    /// <summary>A graph given to a portal check.</summary>
    public class Cmz { }

    /// <summary>A node given to a portal check.</summary>
    public class Coz { }
}
