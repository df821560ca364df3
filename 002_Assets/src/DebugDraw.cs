/*
 * Wraps Debug.DrawLine to draw markers, flat circles and arcs, arrows and box outlines for
 * debugging. The global aliases let code anywhere use Debugging or GizmoHelper as names for this
 * class. Each shape is built from straight segments between consecutive computed points. The
 * overloads without a colour pass white to the coloured versions.
 */
global using Debugging = DebugDraw;
global using GizmoHelper = DebugDraw;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DebugDraw
{
	public static void Marker3D(Vector3 worldMarkerLoc, float size = 1)
	{
		Marker3D(worldMarkerLoc, Color.white, size);
	}

	public static void Marker3D(Vector3 worldMarkerLoc, Color debugDrawCol, float size = 1)
	{
		// Draws three axis-aligned lines through the point, each 2 * size long, so size 1 spans
		// y-1 to y+1.
		Debug.DrawLine(worldMarkerLoc - Vector3.up * size, worldMarkerLoc + Vector3.up * size, debugDrawCol);
		Debug.DrawLine(worldMarkerLoc - Vector3.right * size, worldMarkerLoc + Vector3.right * size, debugDrawCol);
		Debug.DrawLine(worldMarkerLoc - Vector3.forward * size, worldMarkerLoc + Vector3.forward * size, debugDrawCol);
	}

	public static void DrawCircleY(Vector3 origin, float radius, int pt_count = 16)
	{
		DrawCircleY(origin, radius, Color.white, pt_count);
	}

	public static void DrawCircleY(Vector3 origin, float radius, Color color, int pt_count = 16, float duration = 0.0f)
	{
		Vector3 last_v = Vector3.zero;
		// The loop runs pt_count + 1 times, so the last point repeats the first at 2π and closes
		// the ring. With 16 points each step is 22.5 degrees, starting on +Z and turning toward
		// +X.
		for (int j = 0; j <= pt_count; ++j)
		{
			float rs = j / (float)pt_count * Mathf.PI * 2.0f;
			Vector3 v = origin + new Vector3(Mathf.Sin(rs) * radius, 0.0f, Mathf.Cos(rs) * radius);
			if (j != 0)
			{
				Debug.DrawLine(last_v, v, color, duration);
			}
			last_v = v;
		}
	}
	
	public static void DrawArcY(Vector3 origin, float radius, float startAng, float endAng, int pt_count = 16)
	{
		DrawArcY(origin,radius, startAng, endAng, Color.white, pt_count);
	}

	public static void DrawArcY(Vector3 origin, float radius, float startAng, float endAng, Color color, int pt_count = 16, float duration = 0.0f)
	{
		Vector3 last_v = Vector3.zero;
		for (int j = 0; j <= pt_count; ++j)
		{
			// Angles are in radians. DeltaAngle gives the shortest signed difference, so the arc
			// takes the short way round: a start of 0 and an end of 3π/2 give -90 degrees and
			// sweep to -π/2.
			float diffAng = Mathf.DeltaAngle(startAng * Mathf.Rad2Deg, endAng * Mathf.Rad2Deg) * Mathf.Deg2Rad;
			float rs = startAng + j / (float)pt_count * diffAng;
			Vector3 v = origin + new Vector3(Mathf.Sin(rs) * radius, 0.0f, Mathf.Cos(rs) * radius);
			if (j != 0)
			{
				Debug.DrawLine(last_v, v, color,duration);
			}
			last_v = v;
		}
	}
	
	public static void DrawArrow(Vector3 start, Vector3 end, float sidepoints= 16, float arrowwidth= 1.0f, float arrowlength= 0.5f)
	{
		DrawArrow(start, end, Color.white, sidepoints, arrowwidth, arrowlength);
	}

	public static void DrawArrow(Vector3 start, Vector3 end, Color color, float sidepoints= 16, float arrowwidth= 1.0f, float arrowlength= 0.5f)
	{
		// This is the unit vector from the tip back toward start, and the cone base is centred
		// arrowwidth along it from end.
		Vector3 toPos = (start - end);
		float toPosMag = toPos.magnitude;
		Vector3 toPosDir = toPos / toPosMag;
		toPos = toPosDir * arrowwidth;

		Vector3 last_v = Vector3.zero;
		for (int j = 0; j <= sidepoints; ++j)
		{
			float rad = j / sidepoints * Mathf.PI * 2.0f;
			Vector3 rot = Vector3.Cross(toPosDir,new Vector3(toPosDir.x,0,toPosDir.z).normalized);
			// Turns the flat circle of radius arrowlength so its plane is perpendicular to the
			// shaft. sidepoints is a float, so j / sidepoints does not truncate.
			Quaternion q = Quaternion.FromToRotation(Vector3.up, toPosDir);
			Vector3 circlepoint = new Vector3(Mathf.Sin(rad) * arrowlength , 0.0f , Mathf.Cos(rad) * arrowlength);
			Vector3 v = end + toPos + q * circlepoint;

			if (j != 0)
			{
				Debug.DrawLine(last_v, v, color);
				// Joins each circle point to its neighbour and to the tip, which draws the cone's
				// rim and sides.
				Debug.DrawLine(end, v, color);
			}
			last_v = v;
		}
		Debug.DrawLine(start, end, color);
	}

	/* Draws a bounds */
	public static void DrawBounds(Bounds bounds, Color col)
	{
		var center = bounds.center;
		var ext = bounds.extents;
		// Corners a to d sit on the minimum-z face and e to h on the maximum-z face. The twelve
		// lines below trace both faces and then join them edge by edge.
		var a = new Vector3(center.x-ext.x, center.y+ext.y, center.z-ext.z);
		var b = new Vector3(center.x+ext.x, center.y+ext.y, center.z-ext.z);
		var c = new Vector3(center.x-ext.x, center.y-ext.y, center.z-ext.z);
		var d = new Vector3(center.x+ext.x, center.y-ext.y, center.z-ext.z);
		var e = new Vector3(center.x-ext.x, center.y+ext.y, center.z+ext.z);
		var f = new Vector3(center.x+ext.x, center.y+ext.y, center.z+ext.z);
		var g = new Vector3(center.x-ext.x, center.y-ext.y, center.z+ext.z);
		var h = new Vector3(center.x+ext.x, center.y-ext.y, center.z+ext.z);

		Debug.DrawLine(a, b, col);
		Debug.DrawLine(b, d, col);
		Debug.DrawLine(d, c, col);
		Debug.DrawLine(c, a, col);

		Debug.DrawLine(e, f, col);
		Debug.DrawLine(f, h, col);
		Debug.DrawLine(h, g, col);
		Debug.DrawLine(g, e, col);

		Debug.DrawLine(a, e, col);
		Debug.DrawLine(b, f, col);
		Debug.DrawLine(d, h, col);
		Debug.DrawLine(c, g, col);
	}
}
