using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges sub-meshes, each placed by its own matrix, into one mesh in the owner's space.
/// </summary>
public static class MeshCombiner
{
    public class MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        /// <summary>From the instance's mesh space into the space of the combined mesh.</summary>
        public Matrix4x4 transform = Matrix4x4.identity;
    }

    /// <summary>
    /// Instances without a mesh are skipped. Vertex channels an instance lacks (normals, tangents,
    /// uvs, colours) are filled with defaults so all channels line up. The result is a plain
    /// triangle list; triangle strips are not produced.
    /// </summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips, GameObject owner)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var tangents = new List<Vector4>();
        var uv = new List<Vector2>();
        var uv2 = new List<Vector2>();
        var colors = new List<Color>();
        var triangles = new List<int>();

        foreach (MeshInstance combine in combines)
        {
            if (combine == null || combine.mesh == null)
                continue;
            Mesh mesh = combine.mesh;
            Matrix4x4 matrix = combine.transform;
            int offset = vertices.Count;
            Vector3[] meshVertices = mesh.vertices;
            Vector3[] meshNormals = mesh.normals;
            Vector4[] meshTangents = mesh.tangents;
            Vector2[] meshUv = mesh.uv;
            Vector2[] meshUv2 = mesh.uv2;
            Color[] meshColors = mesh.colors;
            for (int i = 0; i < meshVertices.Length; i++)
            {
                vertices.Add(matrix.MultiplyPoint(meshVertices[i]));
                normals.Add(i < meshNormals.Length ? matrix.MultiplyVector(meshNormals[i]).normalized : Vector3.zero);
                if (i < meshTangents.Length)
                {
                    Vector3 tangent = matrix.MultiplyVector(new Vector3(meshTangents[i].x, meshTangents[i].y, meshTangents[i].z)).normalized;
                    tangents.Add(new Vector4(tangent.x, tangent.y, tangent.z, meshTangents[i].w));
                }
                else
                {
                    tangents.Add(Vector4.zero);
                }
                uv.Add(i < meshUv.Length ? meshUv[i] : Vector2.zero);
                uv2.Add(i < meshUv2.Length ? meshUv2[i] : Vector2.zero);
                colors.Add(i < meshColors.Length ? meshColors[i] : Color.white);
            }
            foreach (int index in mesh.GetTriangles(combine.subMeshIndex))
            {
                triangles.Add(index + offset);
            }
        }

        var result = new Mesh();
        result.name = owner != null ? owner.name + " (combined)" : "Combined Mesh";
        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.tangents = tangents.ToArray();
        result.uv = uv.ToArray();
        result.uv2 = uv2.ToArray();
        result.colors = colors.ToArray();
        result.triangles = triangles.ToArray();
        return result;
    }
}
