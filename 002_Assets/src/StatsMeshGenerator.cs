/*
 * Draws a filled stat polygon whose corners are pushed in or out by six per-stat scales, and
 * rebuilds its mesh every frame. SetStats sets targets that Update eases toward, while
 * SetStatsNoTween sets current and target values at once. Each Update retries placing the render
 * queue just below the owning UIPanel's draw call until that succeeds, and takes the tint alpha
 * from the panel. It then regenerates a fan of triangles around a centre vertex and computes
 * per-vertex tangents.
 */
using UnityEngine;
using System;

public class StatsMeshGenerator : MonoBehaviour {
	
	public float m_rot = 0.0f;
	public UIPanel m_Panel;
	
	/// <summary>
	/// Base radius, passed as both the half width and the half height.
	/// </summary>
	public float m_radius = 1.15f;
	/// <summary>
	/// Must not exceed the length of m_vertscales, because GernerateDistortedEllipse reads one
	/// scale per rim vertex.
	/// </summary>
	public int m_segments = 6;
	public float[] m_vertscales = new float[]{1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public float[] m_targetvertscales = new float[]{1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public float m_tweenspeed = 0.1f;
	public float m_alpha = 0.27f;
	/// <summary>
	/// Becomes true once TrySetRenderQueue finds the panel's draw call; until then Update retries
	/// every frame.
	/// </summary>
	bool m_hasSetQueue = false;
	
	
	/// <summary>
	/// Argument order maps to indices 0 to 5 of the scale arrays; index 0 is the bottom corner when
	/// m_rot is 0.
	/// </summary>
	public void SetStats(float speed, float agility, float shields, float health, float attack, float cooling){
		
		m_targetvertscales[0] = speed;
		m_targetvertscales[1] = agility;
		m_targetvertscales[2] = shields;
		m_targetvertscales[3] = health;
		m_targetvertscales[4] = attack;
		m_targetvertscales[5] = cooling;
	}

	public void SetStatsNoTween(float speed, float agility, float shields, float health, float attack, float cooling){
		
		m_vertscales[0] = m_targetvertscales[0] = speed;
		m_vertscales[1] = m_targetvertscales[1] = agility;
		m_vertscales[2] = m_targetvertscales[2] = shields;
		m_vertscales[3] = m_targetvertscales[3] = health;
		m_vertscales[4] = m_targetvertscales[4] = attack;
		m_vertscales[5] = m_targetvertscales[5] = cooling;
	}

	
	public void SetAlpha(){
		if(m_Panel != null){
			Color col = renderer.material.GetColor("_TintColor");
			// Example: m_alpha 0.27 with a panel alpha of 0.5 gives 0.135, so the mesh fades
			// together with the panel.
			col.a = m_alpha * m_Panel.alpha;
			renderer.material.SetColor("_TintColor", col);
		}
	}
	
	void Start(){
	
		SetAlpha();
	}
	
	bool TrySetRenderQueue(){
		
		UIDrawCall parentDrawCall = null;
		// All active draw calls are scanned; if several belong to m_Panel, the last one in the
		// list is used.
		for(int i = 0; i < UIDrawCall.activeList.size; ++i){
			if(UIDrawCall.activeList[i].panel == m_Panel){
				parentDrawCall = UIDrawCall.activeList[i];
			}
		}
		if(parentDrawCall != null){
			// One below the panel's final queue, so the mesh renders just before that panel's
			// widgets.
			renderer.material.renderQueue = parentDrawCall.finalRenderQueue- 1;
			return true;
		} else {
			return false;
		}
	}
	
	public void Update(){	
		if(!m_hasSetQueue){
			m_hasSetQueue = TrySetRenderQueue();
		}
		
		SetAlpha();
		
		// Each frame closes a fixed fraction of the gap: from 1 toward 0.5 at speed 0.1 gives
		// 0.95, then 0.905.
		m_vertscales[0] += (m_targetvertscales[0] - m_vertscales[0])*m_tweenspeed;
		m_vertscales[1] += (m_targetvertscales[1] - m_vertscales[1])*m_tweenspeed;
		m_vertscales[2] += (m_targetvertscales[2] - m_vertscales[2])*m_tweenspeed;
		m_vertscales[3] += (m_targetvertscales[3] - m_vertscales[3])*m_tweenspeed;
		m_vertscales[4] += (m_targetvertscales[4] - m_vertscales[4])*m_tweenspeed;
		m_vertscales[5] += (m_targetvertscales[5] - m_vertscales[5])*m_tweenspeed;
		
		MeshFilter mesh = GetComponent<MeshFilter>();
		// One shared mesh is reused, and it is created only on first use.
		if(mesh.sharedMesh == null)
			mesh.sharedMesh = new Mesh();

		Mesh m_mesh = mesh.sharedMesh;
		
		GernerateDistortedEllipse(m_mesh, m_radius, m_radius, m_segments, m_rot);
	}
	
	/// <summary>
	/// Rim vertices take indices 0 to seg-1 and the centre takes index seg; widths and heights are
	/// clamped to 0–200 and seg to 3–100.
	/// </summary>
	public void GernerateDistortedEllipse(Mesh mesh, float halfWidth, float halfHeight, int seg, float rot){
		halfWidth = Mathf.Clamp(halfWidth, 0f, 200f);
		halfHeight = Mathf.Clamp(halfHeight, 0f, 200f);
		seg = Mathf.Clamp(seg, 3, 100);
		mesh.Clear();
		
		// make sure it isn't too many vertices
		int totalNumVertices = 1 + seg;
		int totalNumTriangles = seg;
		if(totalNumVertices > 60000){
			Debug.LogError("Too many vertices!");
			return;
		}
		
		// Initialize vertices, normals, and uv's
		
		Vector3[] vertices = new Vector3[totalNumVertices];
		Vector3[] normals = new Vector3[totalNumVertices];
		Vector2[] uv = new Vector2[totalNumVertices];
		int[] triangles = new int[totalNumTriangles * 3];
		Color32[] colors = new Color32[totalNumVertices];
		
		for(int i = 0; i < seg; i++){
			float rads = ((float)i/(float)seg)*Mathf.PI*2;
			
			rads += rot*Mathf.Deg2Rad;
			
			Vector3 pos = new Vector3(Mathf.Sin(rads),0,Mathf.Cos(rads));
			// Example with rot 0: i 0 gives sin 0 and cos 1, so the vertex is (0, -halfHeight
			// times scale), the bottom corner; negating y moves later corners toward the right.
			vertices[i] = new Vector3(pos.x*(halfWidth*m_vertscales[i]), -(pos.z*(halfHeight*m_vertscales[i])), 0);
			normals[i] = new Vector3(0,0,1);
			colors[i] = new Color32(255,255,255,255);
				
			// With equal radii this ratio is 1, and the UVs map the unit circle into the range 0
			// to 1, centred on 0.5.
			float tanThingy = halfWidth/halfHeight;
			//Assign our multiplied uvs
			uv[i] = new Vector2(0.5f + (pos.x * 0.5f) * tanThingy, 0.5f+(pos.z*0.5f) * 1.0f/tanThingy);
			
		}
		vertices[seg] = new Vector3(0, 0, 0);
		normals[seg] = new Vector3(0,0,1);
		uv[seg] = new Vector2(0.5f, 0.5f);
		colors[seg] = new Color32(255,255,255,255);
		
		
		int uvCount 	= 0;
		int triangleCount = 0;
		
		// Triangle i is (i, i+1, centre); with seg 6 the last one is (5, 0, 6), which wraps back
		// to vertex 0 to close the fan.
		for (int i=0; i< (seg); i++) {
			// triangle number consist of section count and start vertex
			
			triangles[triangleCount] 	= uvCount;
			triangles[triangleCount+1] 	= uvCount+1;
			triangles[triangleCount+2] 	= seg;
			if(i == seg-1){
				triangles[triangleCount+1] = 0;
			}
			uvCount 	+= 1;
			triangleCount	+= 3;
		}	
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors32 = colors;
		
		mesh.RecalculateBounds();
		CalculateTangents(mesh);
		mesh.Optimize();
	}
	
	// Unity doesn't provide any way to calculate tangents at runtime, so deal with it here.
	
	public static void CalculateTangents(Mesh mesh){
		int vertexCount = mesh.vertexCount;
		Vector3[] vertexArray	= mesh.vertices;
		Vector3[] normalArray	= mesh.normals;
		Vector2[] uvArray 		= mesh.uv;
		int[] indexArray 		= mesh.triangles;
		int triangleCount 		= indexArray.Length / 3;
		
		Vector4[] tangents= new Vector4[vertexCount];
		
		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];
		
		int tri = 0;
		for (int i = 0; i < (triangleCount); i++) {
			
			int i1 = indexArray[tri];
			int i2 = indexArray[tri + 1];
			int i3 = indexArray[tri + 2];
			
			Vector3 v1 = vertexArray[i1];
			Vector3 v2 = vertexArray[i2];
			Vector3 v3 = vertexArray[i3];
			
			Vector2 w1 = uvArray[i1];
			Vector2 w2 = uvArray[i2];
			Vector2 w3 = uvArray[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// UV-space determinant; below 0.0001, r becomes 0, so that triangle adds nothing
			// instead of dividing by a near-zero value.
			float divisionThing = (s1*t2-s2*t1);
			float r = Math.Abs(divisionThing) < 0.0001f?0.0f: 1.0f/divisionThing;
			
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			
			// Contributions are summed at each corner, so a vertex shared by several triangles
			// gets their combined direction.
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
			
			tri += 3;
		}
		
		for (int i=0; i<vertexCount; i++) {
			
			Vector3 n = normalArray[i];
			Vector3 t = tan1[i];
			
			// Makes t perpendicular to the normal and unit length before it is stored.
			Vector3.OrthoNormalize(ref n, ref t);
			tangents[i].x = t.x;
			tangents[i].y = t.y;
			tangents[i].z = t.z;
			// w is the handedness sign: -1 when the bitangent summed in tan2 points opposite to n
			// × t, otherwise 1.
			tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0d) ? -1.0f : 1.0f;
		}
		
		mesh.tangents = tangents;
	}
}
