/*
 * Builds a decal mesh by clipping the surface hit by a raycast to a box around this object. Init
 * places and orients the decal. CreateDecal then calls CalculateObjectDecal, which reads the hit
 * object's mesh, sets up the box planes and keeps the triangles facing the decal. ClipMesh cuts
 * those triangles to the planes, and CreateMesh fans them into a mesh with box-projected UVs. That
 * mesh goes through MeshCombiner into this object's MeshFilter. The plane, axis and polygon fields
 * are scratch state shared across that chain and set in that order within one call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Poly = DecalPolygon;

public class ClippingDecal : Decal 
{
	/// <summary>
	/// Largest angle in degrees between a triangle's normal and the outward surface direction for
	/// the triangle to be kept; CreateDecal clamps it to 0..180.
	/// </summary>
	public float m_MaxClippingAngle = 90;
  /// <summary>
  /// Distance in world units that the decal is lifted off the hit point along the hit normal.
  /// </summary>
  public float m_Push = 0.002f;
  public Vector2 m_Tiling = Vector2.one;
  public Vector2 m_Offset = Vector2.zero;  
  
  [HideInInspector]    // for determining stacking of multiple decals onto the same surface.
  public GameObject m_AffectedObject;

  /// <summary>
  /// Cosine of m_MaxClippingAngle; a triangle is kept only when its normal's dot product with the
  /// outward direction exceeds this value.
  /// </summary>
  private float angleCosine;
	private float uvAngle;
	private float cosU;
	private float sinV;

  public Material m_Material;
  
	private List<Poly> originalPolys;
	private List<Poly> clippedPolys;
	/// <summary>
	/// Clip planes stored as (direction xyz, offset w) in the hit object's local space, rebuilt on
	/// each call.
	/// </summary>
	private Vector4 bottom;
	private Vector4 top;
	private Vector4 left;
	private Vector4 right;
	private Vector4 front;
	private Vector4 back;
	private Vector3 normal;
	private Vector3 center;
	private Vector3 tangent;
	private Vector3 binormal;
	private Vector3 size;
	private List<MeshCombiner.MeshInstance> instanceList;
	
	protected override void OnEnable() 
  {
	  // Setup is handled in Init() now.
	  base.OnEnable();
  }
	
  public override void Init(RaycastHit hit, float rot) 
  {
    transform.position = hit.point + hit.normal * this.m_Push;
    transform.rotation = Quaternion.FromToRotation(Vector3.forward, -hit.normal);
    // Local forward is aligned against the surface normal, then spun about it by rot degrees.
    transform.Rotate(0, 0, rot);
    
    this.m_AffectedObject = hit.transform.gameObject;
	  if(this.m_AffectedObject != null) {
	    CreateDecal();
	  }
  }
	
	private void CreateDecal() 
	{
		// At 0 degrees the cosine is 1 and no dot product can exceed it, so nothing is kept; at
		// 180 it is -1 and only triangles facing exactly away are dropped.
		m_MaxClippingAngle = Mathf.Clamp(m_MaxClippingAngle, 0, 180);
		this.angleCosine = Mathf.Cos(m_MaxClippingAngle * Mathf.Deg2Rad);

		uvAngle = Mathf.Clamp(uvAngle, 0, 360);
		this.cosU = Mathf.Cos(uvAngle * Mathf.Deg2Rad);
		this.sinV = Mathf.Sin(uvAngle * Mathf.Deg2Rad);
		
		// The list must exist before CalculateObjectDecal runs, because it adds the clipped
		// instance here.
		instanceList = new List<MeshCombiner.MeshInstance>();

    // Just do only the one affected object.   
    CalculateObjectDecal(m_AffectedObject);
  
		// When no triangle survives clipping, no renderer or filter is added.
		if (instanceList.Count > 0) {
			MeshCombiner.MeshInstance[] instances = instanceList.ToArray();

			MeshRenderer mr = GameObjectExtensions.GetOrAddComponent<MeshRenderer>(gameObject);
			mr.material = m_Material;
			
			MeshFilter mf = GameObjectExtensions.GetOrAddComponent<MeshFilter>(gameObject);

			// Each instance's matrix maps the hit object's local space into this decal's local
			// space, so the result lines up with the surface under this transform.
			Mesh combined = MeshCombiner.Combine(instances, true, this.gameObject);
			combined.name = "DecalMesh";
			mf.mesh = combined;

      // The per-object meshes built by CreateMesh are destroyed after combining; only 'combined'
      // stays on the filter.
      instanceList.ForEach(a => {
        DestroyImmediate(a.mesh);
      });				
		}
		
		instanceList.Clear();
		instanceList = null;
	}
	
	private void CalculateObjectDecal(GameObject obj) 
	{
    Mesh sharedMesh = null;
    MeshFilter mf = obj.GetComponent<MeshFilter>();
    // The filter's mesh is used unless the filter is missing or its name starts with "Combined".
    // In that case the MeshCollider's mesh is read instead, and if neither exists the object is
    // skipped.
    if(mf == null || mf.name.StartsWith("Combined")) {
      MeshCollider mc = obj.GetComponent<MeshCollider>();
      if(mc != null) {
        sharedMesh = mc.sharedMesh;
      }
    }
    else {
      sharedMesh = mf.sharedMesh;
    }	  
	
		if (sharedMesh == null) {
			return;
		}
		
		// The decal's axes and position are moved into the hit object's local space, so mesh
		// vertices can be clipped without transforming each one.
		normal = obj.transform.InverseTransformDirection(transform.forward);
		center = obj.transform.InverseTransformPoint(transform.position);
		tangent = obj.transform.InverseTransformDirection(transform.right);
		binormal = obj.transform.InverseTransformDirection(transform.up);
		
		// Box extents in object-local units: a decal of scale 1 on an object of scale 2 gives 0.5
		// per axis.
		size = new Vector3(transform.lossyScale.x / obj.transform.lossyScale.x,
							     transform.lossyScale.y / obj.transform.lossyScale.y,
							     transform.lossyScale.z / obj.transform.lossyScale.z);

		// For a point p, bottom and top evaluate to size.y/2 minus and plus binormal·(p - center),
		// so both are zero at the box faces and positive inside. For example, with size.y = 2,
		// center at the origin and p = binormal, bottom gives 0 and top gives 2.
		bottom = new Vector4(-binormal.x, -binormal.y, -binormal.z, size.y * 0.5f + Vector3.Dot(center, binormal));
		top = new Vector4(binormal.x, binormal.y, binormal.z, size.y * 0.5f - Vector3.Dot(center, binormal));

		right = new Vector4(-tangent.x, -tangent.y, -tangent.z, size.x * 0.5f + Vector3.Dot(center, tangent));
		left = new Vector4(tangent.x, tangent.y, tangent.z, size.x * 0.5f - Vector3.Dot(center, tangent));

		back = new Vector4(-normal.x, -normal.y, -normal.z, size.z * 0.5f + Vector3.Dot(center, normal));
		front = new Vector4(normal.x, normal.y, normal.z, size.z * 0.5f - Vector3.Dot(center, normal));
		
		int[] triangles = sharedMesh.triangles;
		Vector3[] vertices = sharedMesh.vertices;
		Vector3[] normals = sharedMesh.normals;
		Vector4[] tangents = sharedMesh.tangents;
		
		originalPolys = new List<Poly>();		
    for (int i = 0; i < triangles.Length; i += 3) {
			int v1 = triangles[i];
			int v2 = triangles[i + 1];
			int v3 = triangles[i + 2];

			Vector3 p1 = vertices[v1];
			Vector3 p2 = vertices[v2];
			Vector3 p3 = vertices[v3];

			// The first vertex's normal stands for the whole triangle and is copied to all three
			// corners.
			Vector3 faceNormal = normals[v1];
			
			// this.normal is the decal's forward, which points into the surface, so its negation
			// faces out. With the default 90 degrees, a triangle whose normal is tilted 45 degrees
			// from it gives about 0.707 and is kept.
			float dot = Vector3.Dot(faceNormal, -this.normal);
			if (dot <= angleCosine) {
				continue;
			}

			Vector4 tangent1 = tangents[v1];
			Vector4 tangent2 = tangents[v2];
			Vector4 tangent3 = tangents[v3];
							
			Poly poly = new Poly();
			poly.vCount = 3;			
			poly.vertices[0] = p1;
			poly.vertices[1] = p2;
			poly.vertices[2] = p3;
			poly.normals[0] = faceNormal;
			poly.normals[1] = faceNormal;			
			poly.normals[2] = faceNormal;
			poly.tangents[0] = tangent1;
			poly.tangents[1] = tangent2;
			poly.tangents[2] = tangent3;
			originalPolys.Add(poly);
		}
		
    Mesh instanceMesh = CreateMesh();
		if (instanceMesh != null) {
			MeshCombiner.MeshInstance clippedInstance;
			clippedInstance = new MeshCombiner.MeshInstance();
			clippedInstance.mesh = instanceMesh;
			clippedInstance.subMeshIndex = 0;
			clippedInstance.transform = transform.worldToLocalMatrix * obj.transform.localToWorldMatrix;						
			instanceList.Add(clippedInstance);
		}
		
		instanceMesh = null;
		originalPolys.Clear();
		originalPolys = null;
		clippedPolys.Clear();
		clippedPolys = null;
    triangles = null;
    normals = null;    
    vertices = null;
    tangents = null;
    System.GC.Collect();
	}

	private Mesh CreateMesh() 
	{
    int vCount = ClipMesh();
		
		// Returns null when no polygon survives the six planes or when the total is under three
		// vertices.
		if (clippedPolys == null || clippedPolys.Count == 0 || vCount < 3) {
			return null;
		}
		
		// The index array is sized from the total vertex count, while each polygon uses only
		// vCount - 2 fan triangles.
		int[] triangles = new int[(vCount - 2) * 3];
		Vector3[] vertices = new Vector3[vCount];
		Vector3[] normals = new Vector3[vCount];
		Vector2[] uvs = new Vector2[vCount];
		Vector4[] tangents = new Vector4[vCount];
				
		int count = 0;
		int vIndex = 0;
		int offset = 0;
    foreach (Poly poly in clippedPolys) {
			for (int i = 0; i < poly.vCount; i++) {
				vertices[vIndex] = poly.vertices[i];
				normals[vIndex] = poly.normals[i];
				tangents[vIndex] = poly.tangents[i];
				
				if (i < poly.vCount - 2) {
					// Fans each polygon from its first vertex: a quad starting at vertex 4 gives
					// triangles (4,5,6) and (4,6,7).
					triangles[count] = offset;
					triangles[count + 1] = vIndex + 1;
					triangles[count + 2] = vIndex + 2;
					count += 3;
				}
				
				vIndex++;
			}
			
			offset = vIndex;
		}

    for (int i = 0; i<vertices.Length; i++) {
			Vector3 v = vertices[i] - center;
			
			// Projects onto the decal's tangent and binormal and divides by the box size, so the
			// box spans -0.5..0.5; after rotation by uvAngle, the 0.5 shift maps it to 0..1. With
			// angle 0, x = 0.25 gives u = 0.75 before tiling and offset.
			float x = Vector3.Dot(v, tangent) * (1f / size.x);
			float y = Vector3.Dot(v, binormal) * (1f / size.y);
			
			float u = x * cosU - y * sinV + 0.5f;
			float w = x * sinV + y * cosU + 0.5f;
			
			u = u * m_Tiling.x + m_Offset.x;
			w = w * m_Tiling.y + m_Offset.y;
				
			uvs[i] = new Vector2(u, w);
		}

		return new Mesh {
			vertices = vertices,
			normals = normals,
			triangles = triangles,
			uv = uvs,
			uv2 = uvs,
			tangents = tangents
		};	
	}
	
	private int ClipMesh() 
	{
		Poly clippedPoly;
		int vCount = 0;
    Poly poly;
		// The list is reused across calls and emptied first.
		if (clippedPolys == null) {
			clippedPolys = new List<Poly>();
		} else {
			clippedPolys.Clear();
		}
		
		for (int i = 0; i < originalPolys.Count; i++) {
      poly = originalPolys[i];
			// A null result drops the polygon without testing the remaining planes.
			clippedPoly = Poly.ClipAgainstPlane(poly, front);
			if (clippedPoly == null) { continue; }
			clippedPoly = Poly.ClipAgainstPlane(clippedPoly, back);
			if (clippedPoly == null) { continue; }
			clippedPoly = Poly.ClipAgainstPlane(clippedPoly, right);
			if (clippedPoly == null) { continue; }
			clippedPoly = Poly.ClipAgainstPlane(clippedPoly, left);
			if (clippedPoly == null) { continue; }
			clippedPoly = Poly.ClipAgainstPlane(clippedPoly, bottom);
			if (clippedPoly == null) { continue; }
			clippedPoly = Poly.ClipAgainstPlane(clippedPoly, top);
			if (clippedPoly == null) { continue; }
			
			// This running total is what CreateMesh uses to size its arrays.
			vCount += clippedPoly.vCount;
			clippedPolys.Add(clippedPoly);
		}

		return vCount;
	}

}
