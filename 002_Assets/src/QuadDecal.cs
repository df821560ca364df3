/*
 * A decal that draws one shared 1-by-1 quad mesh with a configured material; the mesh is built
 * once, on first enable. The quad lies in the XZ plane facing +Y, which matches the rotation from
 * up to the hit normal in Decal.Init.
 */
using UnityEngine;

public class QuadDecal : Decal 
{
	public Material m_Material;
	private static Mesh _Quad;

	protected override void OnEnable ()
	{
		if (_Quad == null)
		{
			CreateQuadMesh();
		}
		base.OnEnable();
	}

	public override void Init (RaycastHit hit, float decalRotation)
	{
		MeshFilter meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
		meshFilter.sharedMesh = _Quad;
		
		// The renderer is set before the base Init runs, so the base lookup finds one and does not
		// remove the decal.
		m_Renderer = gameObject.GetOrAddComponent<MeshRenderer>();
		m_Renderer.material = m_Material;
		m_Renderer.castShadows = false;
		m_Renderer.receiveShadows = true;
		
		base.Init(hit, decalRotation);
	}
	
	private static void CreateQuadMesh ()
	{
		_Quad = new Mesh();
		_Quad.name = "QuadDecal";
		
		// A half-extent of 0.5 gives a 1-unit square, so the object's scale sets the decal's size
		// in world units.
		float planeSize = 0.5f;
		
		Vector3[] verts = new Vector3[]
		{
			new Vector3(-planeSize, 0, -planeSize),
			new Vector3(planeSize, 0, -planeSize),
			new Vector3(-planeSize, 0, planeSize),
			new Vector3(planeSize, 0, planeSize)
		};
		
		Vector2[] uvs = new Vector2[]
		{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};
		
		int[] tris = new int[]
		{
			0, 2, 1,
			2, 3, 1,
		};
		
		Vector3[] normals = new Vector3[verts.Length];
		for (int i = 0; i < normals.Length; i++)
		{
			normals[i] = Vector3.up;
		}
		
		Vector4[] tangents = new Vector4[verts.Length];
		for (int i = 0; i < tangents.Length; i++)
		{
			tangents[i] = new Vector4(1, 0, 0, -1);
		}

	    _Quad.vertices = verts;
	    _Quad.uv = uvs;
	    _Quad.triangles = tris;
	    _Quad.normals = normals;
	    _Quad.tangents = tangents;
	    _Quad.RecalculateBounds();
	}
}
