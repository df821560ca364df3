/*
 * Holds a polygon of up to nine vertices with per-vertex normals and tangents, and clips it
 * against one plane, keeping the part on the plane's non-negative side. To clip against several
 * planes, chain the calls, passing each result into the next.
 */
using UnityEngine;

public class DecalPolygon 
{
    public int vCount;
    public Vector3[] normals;
    public Vector3[] vertices;
    public Vector4[] tangents;

    public DecalPolygon()
    {
        vCount = 0;
        vertices = new Vector3[9];
        normals = new Vector3[9];
        tangents = new Vector4[9];
    }

    public static DecalPolygon ClipAgainstPlane(DecalPolygon polygon, Vector4 plane)
    {
        bool[] outside = new bool[10];
        int outsideCount = 0;
        Vector3 planeNormal = new Vector3(plane.x, plane.y, plane.z);
        for (int index = 0; index < polygon.vCount; index++)
        {
            // A vertex is outside when dot(vertex, normal) + w is negative, so vertices exactly on
            // the plane count as inside.
            outside[index] = Vector3.Dot(polygon.vertices[index], planeNormal) + plane.w < 0f;
            if (outside[index])
            {
                outsideCount++;
            }
        }
        if (outsideCount == polygon.vCount)
        {
            return null;
        }
        if (outsideCount == 0)
        {
            // When nothing is clipped the input object itself is returned, not a copy; a null
            // result means nothing remains.
            return polygon;
        }
        DecalPolygon result = new DecalPolygon();
        result.vCount = 0;
        // Walks each edge from the previous vertex to the current one. It emits the crossing point
        // when the edge leaves or enters the kept side, and the current vertex when that vertex is
        // kept, so the winding order is preserved.
        for (int index = 0; index < polygon.vCount; index++)
        {
            int previous = (index == 0) ? (polygon.vCount - 1) : (index - 1);
            if (outside[index])
            {
                if (!outside[previous])
                {
                    Vector3 start = polygon.vertices[index];
                    Vector3 end = polygon.vertices[previous];
                    Vector3 direction = (end - start).normalized;
                    // Distance along the unit edge direction from the outside vertex to the plane.
                    // For example, with the plane y = 0, start (0,-1,0) and end (0,3,0) give a
                    // distance of 1, the point (0,0,0) and a fraction of 1/4 of the edge.
                    float distance = -(Vector3.Dot(planeNormal, start) + plane.w) / Vector3.Dot(planeNormal, direction);
                    // Normals and tangents are interpolated by the same fraction of the edge
                    // that is used for the position.
                    result.tangents[result.vCount] = polygon.tangents[index] + (polygon.tangents[previous] - polygon.tangents[index]) * (distance / (end - start).magnitude);
                    result.vertices[result.vCount] = start + direction * distance;
                    result.normals[result.vCount] = Vector3.Lerp(polygon.normals[index], polygon.normals[previous], distance / (end - start).magnitude);
                    result.vCount++;
                }
            }
            else
            {
                if (outside[previous])
                {
                    Vector3 start = polygon.vertices[previous];
                    Vector3 end = polygon.vertices[index];
                    Vector3 direction = (end - start).normalized;
                    float distance = -(Vector3.Dot(planeNormal, start) + plane.w) / Vector3.Dot(planeNormal, direction);
                    result.tangents[result.vCount] = polygon.tangents[previous] + (polygon.tangents[index] - polygon.tangents[previous]) * (distance / (end - start).magnitude);
                    result.vertices[result.vCount] = start + direction * distance;
                    result.normals[result.vCount] = Vector3.Lerp(polygon.normals[previous], polygon.normals[index], distance / (end - start).magnitude);
                    result.vCount++;
                }
                result.tangents[result.vCount] = polygon.tangents[index];
                result.vertices[result.vCount] = polygon.vertices[index];
                result.normals[result.vCount] = polygon.normals[index];
                result.vCount++;
            }
        }
        return result;
    }
}
