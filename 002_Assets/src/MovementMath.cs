/// <summary>
/// OffMesh and All are explicit values 1 and 2, so these are ordered levels rather than combinable
/// bits.
/// </summary>
public enum OffMeshHandling
{
	None,
	OffMesh = 1,
	All = 2,
}
/// <summary>
/// tris holds integers and verts holds Int3 entries.
/// </summary>
public struct NavMeshData
{
	public Pathfinding.Int3[] verts;
	public int[] tris;
}
