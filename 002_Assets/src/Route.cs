/*
 * Route made of markers, with terrain-hugging and looping settings, plus the Catmull-Rom formula
 * used to move along it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Route : MonoBehaviour
{
    [Serializable]
    public class Marker
    {
        public Vector3 position;
        [talneria.ObjectiveId]
        public int uid;
    }

    public enum Type
    {
        Linear = 0,
        SplineCatmullRom = 1
    }

    public bool hugTerrain;
    public float distAboveTerrain;
    public Type type;
    public bool looping;
    public List<Marker> markers;

    /// <summary>
    /// m is the segment length, so u/m runs from 0 to 1. At 0 the weights give exactly p1, and at 1
    /// they give exactly p2 (for p1 the weight is 0.5*(3-5+2)=0, for p2 it is 0.5*(-3+4+1)=1).
    /// </summary>
    public static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u, float m)
    {
        float u2 = u / m;
        float u3 = u2 * u2;
        float u4 = u3 * u2;
        return p0 * (0.5f * (-u4 + 2.0f * u3 - u2)) + p1 * (0.5f * (3.0f * u4 + -5.0f * u3 + 2.0f)) + p2 * (0.5f * (-3.0f * u4 + 4.0f * u3 + u2)) + p3 * (0.5f * (u4 - u3));
    }
}
