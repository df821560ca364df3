/*
 * Stores skid trail points in a fixed ring buffer and rebuilds one mesh from them in each frame
 * where marks were added. Callers pass the index AddSkidMark returned for their previous point
 * back in as lastIndex, chaining points into a trail, and -1 starts a new one. LateUpdate turns
 * each point whose predecessor is still in the buffer into a quad spanning the two, coloured per
 * terrain with intensity as alpha. GetParticleSystemPrefab looks up per-terrain particle prefabs.
 */
using UnityEngine;
using Logging;

/// <summary>
/// Indexed by the TerrainType's numeric value, and m_Type is never read, so entry order must match
/// the enum; m_Colour tints the marks and the four objects are particle prefabs.
/// </summary>
[System.Serializable]
public class SkidSetting
{
    public string name;
    public TerrainType m_Type;
    public GameObject m_Left;
    public GameObject m_Right;
    public GameObject m_Middle;
    public GameObject m_Turning;
    public Color m_Colour = Color.black;
}

[RequireComponent(typeof(MarkSection))]
[RequireComponent(typeof(MeshFilter))] 
[RequireComponent(typeof(MeshRenderer))]
public class SkidmarkManager : MonoBehaviour
{
	public enum SkidParticleType
	{
		Left,
		Right,
		Middle,
		Turning
	};
	
    /// <summary>
    /// Ring buffer size; once m_NumMarks passes it, new marks overwrite the oldest slots.
    /// </summary>
    public int m_MaxMarks = 1024;
	
    /// <summary>
    /// Lift along the surface normal so marks sit just above the ground.
    /// </summary>
    public float m_GroundOffset = 0.02f;
    public float m_MinDistance = 0.1f;
	
    /// <summary>
    /// Total marks ever added, never capped; the slot is this value modulo m_MaxMarks.
    /// </summary>
    private int m_NumMarks;
    private Skidmark[] m_Skidmarks;
    /// <summary>
    /// Set by AddSkidMark so LateUpdate rebuilds the mesh at most once per frame, and only when
    /// something changed.
    /// </summary>
    private bool m_Updated;

	public SkidSetting[] m_TerrainSkidSettings;
	
	void Start () 
	{
		// Records are allocated once and reused; AddSkidMark overwrites them in place.
		m_Skidmarks = new Skidmark[m_MaxMarks];
		for( int i=0; i<m_MaxMarks; i++)
		{
			m_Skidmarks[i] = new Skidmark();
		}
		
		if (((MeshFilter)GetComponent(typeof(MeshFilter))).mesh == null)
		{
			((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = new Mesh();
		}
	}
	
	public int AddSkidMark( Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width, TerrainType groundType)
	{	
		if(intensity > 1)// shader will clip alpha > 1
		{
			intensity = 1; 
		}
		else if(intensity < 0)// shader will clip alpha < 0
		{
			Logger.Error (GameLog.PLAYER_VEHICLE, "SkidmarkManager:AddSkidMark fIntensity is bad value: " + intensity.ToString ());
			// The -1 return matches the trail-start value, so passing it back as lastIndex starts
			// a new trail.
			return -1;
		}
		
		// The slot comes from the running count: with 1024 slots, the 1030th mark (count 1029)
		// lands in slot 5.
		Skidmark skidmark = m_Skidmarks[m_NumMarks % m_MaxMarks];

		skidmark.m_Pos = pos+(normal * m_GroundOffset);
		skidmark.m_Normal = normal;
		skidmark.m_Intensity = intensity;
		skidmark.m_LastIndex = lastIndex;
		// An out-of-range terrain falls back to black.
		if (groundType < (TerrainType)m_TerrainSkidSettings.Length)
		{
			skidmark.m_Colour = m_TerrainSkidSettings[(int)groundType].m_Colour;
		}
		else
		{
			skidmark.m_Colour = Color.black;
		}
		
		if(lastIndex!=-1)
		{
			Skidmark lastSkidmark = m_Skidmarks[lastIndex % m_MaxMarks];// should never be -1 here. It would create a mark with no length!
			Vector3 delta = skidmark.m_Pos - lastSkidmark.m_Pos;
			// Crossing the travel direction with the normal gives the sideways unit vector; the
			// edges sit half the width either side, so a width of 0.4 puts them 0.2 out.
			Vector3 cross = Vector3.Cross(delta, normal).normalized;
			skidmark.m_PosLeft = skidmark.m_Pos + cross * width * 0.5f;
			skidmark.m_PosRight = skidmark.m_Pos - cross * width * 0.5f;
			skidmark.m_Tangent = new Vector4(cross.x,cross.y,cross.z,1.0f);
			
			if(lastSkidmark.m_LastIndex==-1)
			{
				// Fabricate the start if last doesn't have a start
				lastSkidmark.m_Tangent = skidmark.m_Tangent;
				lastSkidmark.m_PosLeft = skidmark.m_Pos + cross * width * 0.5f;
				lastSkidmark.m_PosRight = skidmark.m_Pos - cross * width * 0.5f;		
			}
		}
	
		m_NumMarks++;	
		m_Updated = true;	
		// Returns the running number, not the slot, which LateUpdate compares against m_NumMarks
		// to tell whether a predecessor was overwritten.
		return m_NumMarks-1;
	}
	
	void LateUpdate ()
	{
		if(!m_Updated)
		{
			return;
		}
		
		m_Updated = false;
		
		// The mesh is cleared before new arrays are assigned, so old triangles never index past a
		// shorter vertex array.
		Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
	    mesh.Clear();
		
		// First count how many good skidmarks we have
		int nGoodSkidmarks = 0;
		// Counting first sizes the arrays exactly. A point qualifies if its predecessor is
		// numbered above m_NumMarks - m_MaxMarks: with 1024 slots and 1030 marks the predecessor
		// must be 7 or higher. Before the buffer wraps the bound is negative, so every linked
		// point passes.
		for( int n =0; n < m_NumMarks && n < m_MaxMarks; n++)
		{
			if(m_Skidmarks[n].m_LastIndex != -1 && m_Skidmarks[n].m_LastIndex > m_NumMarks - m_MaxMarks)
			{
				// good
				nGoodSkidmarks++;
			}
		}
		
		Vector3[] verts = new Vector3[nGoodSkidmarks*4]; 
		Vector3[] normals = new Vector3[nGoodSkidmarks*4]; 
		Vector4[] tangents = new Vector4[nGoodSkidmarks*4]; 
		Color[] colors = new Color[nGoodSkidmarks*4]; 
		
		Vector2[] uvs = new Vector2[nGoodSkidmarks*4];
		int[] tris = new int[nGoodSkidmarks*6];
		nGoodSkidmarks = 0;
		
		for( int n =0; n < m_NumMarks && n < m_MaxMarks; n++)
		{
			if(m_Skidmarks[n].m_LastIndex != -1 && m_Skidmarks[n].m_LastIndex > m_NumMarks - m_MaxMarks)
			{
				Skidmark sm = m_Skidmarks[n];
				Skidmark lastSm = m_Skidmarks[sm.m_LastIndex % m_MaxMarks];
				
				// Quad corners are the predecessor's left and right edges, then this point's; u
				// runs across the width and v along the segment.
				verts[nGoodSkidmarks*4    ] = lastSm.m_PosLeft;
				verts[nGoodSkidmarks*4 + 1] = lastSm.m_PosRight;
				verts[nGoodSkidmarks*4 + 2] = sm.m_PosLeft;
				verts[nGoodSkidmarks*4 + 3] = sm.m_PosRight;
		
				normals[nGoodSkidmarks*4     ] = lastSm.m_Normal;
				normals[nGoodSkidmarks*4 + 1] = lastSm.m_Normal;
				normals[nGoodSkidmarks*4 + 2] = sm.m_Normal;
				normals[nGoodSkidmarks*4 + 3] = sm.m_Normal;
				
				tangents[nGoodSkidmarks*4     ] = lastSm.m_Tangent;
				tangents[nGoodSkidmarks*4 + 1] = lastSm.m_Tangent;
				tangents[nGoodSkidmarks*4 + 2] = sm.m_Tangent;
				tangents[nGoodSkidmarks*4 + 3] = sm.m_Tangent;
				
				// Alpha carries each end's intensity, so a trail can fade along its length.
				colors[nGoodSkidmarks*4     ] = new Color(lastSm.m_Colour.r, lastSm.m_Colour.g, lastSm.m_Colour.b, lastSm.m_Intensity);
				colors[nGoodSkidmarks*4 + 1] = new Color(lastSm.m_Colour.r, lastSm.m_Colour.g, lastSm.m_Colour.b, lastSm.m_Intensity);
				colors[nGoodSkidmarks*4 + 2] = new Color(sm.m_Colour.r, sm.m_Colour.g, sm.m_Colour.b, sm.m_Intensity);
				colors[nGoodSkidmarks*4 + 3] = new Color(sm.m_Colour.r, sm.m_Colour.g, sm.m_Colour.b, sm.m_Intensity);
				
				uvs[nGoodSkidmarks*4    ] = new Vector2(0,0);
		        uvs[nGoodSkidmarks*4 + 1] = new Vector2(1,0);
		        uvs[nGoodSkidmarks*4 + 2] = new Vector2(0,1);
		        uvs[nGoodSkidmarks*4 + 3] = new Vector2(1,1);
		
		        // Indices are written out of order, giving the triangles (0,2,1) and (2,3,1) and
		        // so fixing their winding.
		        tris[nGoodSkidmarks*6    ] = nGoodSkidmarks*4;
		        tris[nGoodSkidmarks*6 + 2] = nGoodSkidmarks*4+1;
		        tris[nGoodSkidmarks*6 + 1] = nGoodSkidmarks*4+2;
		
		        tris[nGoodSkidmarks*6 + 3] = nGoodSkidmarks*4+2;
		        tris[nGoodSkidmarks*6 + 5] = nGoodSkidmarks*4+1;
		        tris[nGoodSkidmarks*6 + 4] = nGoodSkidmarks*4+3;
						
				nGoodSkidmarks++;
			}
		}
		
		// Vertices are assigned before triangles so the new indices refer to existing vertices.
		mesh.vertices = verts;
		mesh.normals = normals;
		mesh.tangents = tangents;
        mesh.triangles = tris;
        mesh.colors = colors;
		mesh.uv = uvs;
	}
	
	/// <summary>
	/// Returns null for a terrain beyond the settings array; the default branch is reached only by
	/// a value cast outside the enum.
	/// </summary>
	public GameObject GetParticleSystemPrefab( TerrainType terrain, SkidParticleType positionType)
	{
		if (terrain < (TerrainType)m_TerrainSkidSettings.Length)
		{
			switch( positionType)
			{
			case SkidParticleType.Left:
				return m_TerrainSkidSettings[(int)terrain].m_Left;
			case SkidParticleType.Right:
				return m_TerrainSkidSettings[(int)terrain].m_Right;		
			case SkidParticleType.Middle:
				return m_TerrainSkidSettings[(int)terrain].m_Middle;		
			case SkidParticleType.Turning:
				return m_TerrainSkidSettings[(int)terrain].m_Turning;		
			default:
				Logger.Error (GameLog.PLAYER_VEHICLE, "SkidMananger::GetParticleSystemPrefab passed bad positionType: " + positionType.ToString ());
				return null;
			}
		}
		else
		{
			return null;
		}
	}
}
