/*
 * Queues debug lines in two static lists and draws them from a camera: 2D lines in an orthographic
 * overlay and 3D lines in world space. Static helpers build circles, spheres, capsules, cones,
 * markers, rectangles and boxes from DrawLine2D and DrawLine3D calls. 3D lines are also sent to
 * Debug.DrawLine for the editor. Update clears both lists each frame, so callers must queue their
 * lines every frame, after that clear, for them to reach OnPostRender. The component can also
 * switch the camera to wireframe, set occlusion culling, and pass a memory stats flag to
 * DebugRenderMemory.
 */
using System.Collections;
using UnityEngine;
using Capsule = CollisionCapsule;
using Cone = CollisionCone;
using Sphere = CollisionSphere;
[RequireComponent(typeof(Camera))]
public class DebugRender : MonoBehaviour
{
	public bool wireframe;
	public bool memoryStats;
	private Camera thisCamera;
	private Material m_LineMaterial;
	public bool useOcclusionCulling = true;
	private DebugRenderMemory m_DebugRenderMemory = new DebugRenderMemory();
	/// <summary>
	/// Shared by every DebugRender instance, so any camera with this component draws all queued
	/// lines.
	/// </summary>
	private static ArrayList m_3DLineArray = new ArrayList();
	private static ArrayList m_2DLineArray = new ArrayList();
	/// <summary>
	/// Looks up the Camera component once and reuses it afterwards.
	/// </summary>
	private Camera cachedCamera
	{
		get
		{
			if (this.thisCamera == null)
			{
				this.thisCamera = base.camera;
			}
			return this.thisCamera;
		}
	}
	private void Awake()
	{
		// The inline shader uses vertex colours and alpha blending, with depth writes and culling
		// off. The material and shader are hidden and not saved with the scene.
		this.m_LineMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass {     BindChannels { Bind \"Color\",color }     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off } } } }");
		this.m_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
		this.m_LineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
	}
	private void OnPreRender()
	{
		if (this.wireframe)
		{
			// Clears colour and depth to black first, so the wireframe edges draw over a blank
			// target.
			GL.Clear(true, true, Color.black);
			GL.wireframe = true;
		}
		if (this.cachedCamera)
		{
			this.cachedCamera.useOcclusionCulling = this.useOcclusionCulling;
		}
	}
	private void Update()
	{
		// Emptying the lists here means they hold only lines queued after this point in the frame.
		DebugRender.m_2DLineArray.Clear();
		DebugRender.m_3DLineArray.Clear();
		// DebugRenderMemory may change the flag, so its result is written back.
		this.memoryStats = this.m_DebugRenderMemory.Update(this.memoryStats);
	}
	private void OnGUI()
	{
		this.m_DebugRenderMemory.OnGUI(this.memoryStats);
	}
	private void OnPostRender()
	{
		// Resets the wireframe state set in OnPreRender before any lines are drawn.
		GL.wireframe = false;
		// Every line is drawn with the first pass of the blended line material.
		this.m_LineMaterial.SetPass(0);
		if (DebugRender.m_2DLineArray.Count > 0)
		{
			GL.PushMatrix();
			// LoadOrtho maps x and y from 0 to 1 across the screen, so 2D lines use those units.
			// Push and pop keep the camera matrices intact for the 3D pass.
			GL.LoadOrtho();
			GL.Begin(GL.LINES);
			foreach (DebugRender.LineInfo line in DebugRender.m_2DLineArray)
			{
				line.Render();
			}
			GL.End();
			GL.PopMatrix();
		}
		if (DebugRender.m_3DLineArray.Count > 0)
		{
			// 3D lines use the camera's current matrices, so their points are world positions.
			GL.Begin(GL.LINES);
			foreach (DebugRender.LineInfo line in DebugRender.m_3DLineArray)
			{
				line.Render();
			}
			GL.End();
		}
	}
	public static void DrawLine2D(Vector2 start, Vector2 end, Color colour)
	{
		start.y = MathExtensions.InvertScreenYPos(start.y);
		end.y = MathExtensions.InvertScreenYPos(end.y);
		DebugRender.LineInfo lineInfo = new DebugRender.LineInfo();
		lineInfo.Colour = colour;
		// Assigning a Vector2 to these Vector3 fields gives z of 0.
		lineInfo.Start = start;
		lineInfo.End = end;
		DebugRender.m_2DLineArray.Add(lineInfo);
	}
	public static void DrawLine3D(Vector3 start, Vector3 end, Color colour, float duration = 0.5f)
	{
		DebugRender.LineInfo lineInfo = new DebugRender.LineInfo();
		lineInfo.Colour = colour;
		lineInfo.Start = start;
		lineInfo.End = end;
		DebugRender.m_3DLineArray.Add(lineInfo);
		// The same segment also goes to Debug.DrawLine, which shows it in the editor for duration
		// seconds. Duration does not affect the GL copy, which lasts one frame.
		UnityEngine.Debug.DrawLine(start, end, colour, duration);
	}
	public static void DrawAxes3D(Transform target, float length)
	{
		// Green for up, blue for forward and red for right, each length units from the transform's
		// position.
		DebugRender.DrawLine3D(target.position, target.position + target.up * length, Color.green, 0.5f);
		DebugRender.DrawLine3D(target.position, target.position + target.forward * length, Color.blue, 0.5f);
		DebugRender.DrawLine3D(target.position, target.position + target.right * length, Color.red, 0.5f);
	}
	public static void DrawCircle2D(Vector2 center, float radius, Color colour, bool dashed = false, int segments = 16, bool correctAspect = true)
	{
		float angle = 0f;
		float aspect = 1f;
		if (correctAspect)
		{
			// Height over width shrinks x so the circle stays round on a non-square screen; 1920
			// by 1080 gives 0.5625.
			aspect = (float)Screen.height / (float)Screen.width;
		}
		Vector2 first = new Vector2(Mathf.Sin(0f) * radius * aspect, Mathf.Cos(0f) * radius) + center;
		Vector2 previous = first;
		// The loop draws segments - 1 sides and the closing line adds the last one, so 16 segments
		// give 16 sides, each 22.5 degrees (0.3927 radians) apart.
		for (int i = 0; i < segments - 1; i++)
		{
			// 0.017453292 converts degrees to radians.
			angle += 360f / (float)segments * 0.017453292f;
			Vector2 next = new Vector2(Mathf.Sin(angle) * radius * aspect, Mathf.Cos(angle) * radius) + center;
			if (dashed)
			{
				// Dashed mode draws only the first half of each side; the closing side is always
				// drawn whole.
				Vector2 halfway = next - (next - previous) * 0.5f;
				DebugRender.DrawLine2D(previous, halfway, colour);
			}
			else
			{
				DebugRender.DrawLine2D(previous, next, colour);
			}
			previous = next;
		}
		DebugRender.DrawLine2D(previous, first, colour);
	}
	public static void DrawCircle3D(Quaternion rotation, Vector3 center, float radius, Color colour, int segments = 16)
	{
		float angle = 0f;
		// The circle is built in the local XZ plane, then rotated and moved to center, so rotation
		// sets which way it faces.
		Vector3 first = rotation * new Vector3(Mathf.Sin(0f) * radius, 0f, Mathf.Cos(0f) * radius) + center;
		Vector3 previous = first;
		for (int i = 0; i < segments - 1; i++)
		{
			angle += 360f / (float)segments * 0.017453292f;
			Vector3 next = rotation * new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius) + center;
			DebugRender.DrawLine3D(previous, next, colour, 0.5f);
			previous = next;
		}
		DebugRender.DrawLine3D(previous, first, colour, 0.5f);
	}
	public static void DrawConeCircle3D(Vector3 apex, Quaternion rotation, Vector3 center, float radius, Color colour, int segments = 16)
	{
		float angle = 0f;
		Vector3 first = rotation * new Vector3(Mathf.Sin(0f) * radius, 0f, Mathf.Cos(0f) * radius) + center;
		Vector3 previous = first;
		for (int i = 0; i < segments - 1; i++)
		{
			angle += 360f / (float)segments * 0.017453292f;
			Vector3 next = rotation * new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius) + center;
			DebugRender.DrawLine3D(previous, next, colour, 0.5f);
			// Also joins the apex to each rim point, giving the cone's sides.
			DebugRender.DrawLine3D(apex, next, colour, 0.5f);
			previous = next;
		}
		DebugRender.DrawLine3D(previous, first, colour, 0.5f);
	}
	public static void DrawSphere3D(Sphere sphere, Color colour, int rings = 5)
	{
		DebugRender.DrawSphere3D(sphere.m_Position, sphere.m_Radius, colour, rings);
	}
	public static void DrawSphere3D(Vector3 center, float radius, Color colour, int rings = 5)
	{
		float minX = center.x - radius;
		float minY = center.y - radius;
		float minZ = center.z - radius;
		// Rings are spaced evenly by angle across 180 degrees, leaving out the poles: 5 rings give
		// a 30 degree step, at 30, 60, 90, 120 and 150.
		float step = 180f / (float)(rings + 1);
		float angle = step;
		for (int i = 0; i < rings; i++)
		{
			float sin = Mathf.Sin(angle * 0.017453292f);
			float ringRadius = radius * sin;
			// Each ring sits radius times (1 - cos angle) in from the sphere's minimum along its
			// axis and has radius times sin angle; for radius 2 at 30 degrees that is 0.268 in,
			// with ring radius 1.
			float offset = radius * (1f - Mathf.Cos(angle * 0.017453292f));
			// Three rotated circle sets slice the sphere across X, Y and Z. Rotating 90 degrees
			// about Z stands the XZ circle in the YZ plane; rotating 90 degrees about X puts it in
			// the XY plane.
			DebugRender.DrawCircle3D(Quaternion.Euler(new Vector3(0f, 0f, 90f)), center.WithX(minX + offset), Mathf.Abs(ringRadius), colour, 16);
			DebugRender.DrawCircle3D(Quaternion.identity, center.WithY(minY + offset), Mathf.Abs(ringRadius), colour, 16);
			DebugRender.DrawCircle3D(Quaternion.Euler(new Vector3(90f, 0f, 0f)), center.WithZ(minZ + offset), Mathf.Abs(ringRadius), colour, 16);
			angle += step;
		}
	}
	public static void DrawCapsule3D(Capsule capsule, Vector3 position, Quaternion rotation, Color colour)
	{
		// Both end point setters are run with rotation before the point fields are read below.
		capsule.SetCylinderEndPoints(rotation);
		capsule.SetCapsuleEndPoints(rotation);
		// Draws 7-ring spheres at the two cylinder ends and one line between the capsule ends;
		// every point is an offset added to position.
		DebugRender.DrawSphere3D(position + capsule.m_CylinderStartPoint, capsule.m_Radius, colour, 7);
		DebugRender.DrawSphere3D(position + capsule.m_CylinderEndPoint, capsule.m_Radius, colour, 7);
		DebugRender.DrawLine3D(position + capsule.m_CapsuleStartPoint, position + capsule.m_CapsuleEndPoint, colour, 0.5f);
	}
	public static void DrawCone3D(Cone cone, Color colour, int segments = 8)
	{
		Vector3 end = cone.m_Origin + cone.m_Direction * cone.m_Length;
		// Slant is length / cos(angle), so the base radius equals length times tan(angle); 45
		// degrees and length 2 give slant 2.83 and radius 2.
		float slant = cone.m_Length / Mathf.Cos(cone.m_Angle * 0.017453292f);
		float radius = Mathf.Sin(cone.m_Angle * 0.017453292f) * slant;
		DebugRender.DrawLine3D(cone.m_Origin, end, colour, 0.5f);
		// LookRotation points local Z along the direction. The extra 90 degrees about X turns the
		// circle's normal (local Y) onto that axis, so the base faces along the cone.
		Quaternion rotation = Quaternion.LookRotation(cone.m_Direction, Vector3.up);
		rotation *= Quaternion.Euler(new Vector3(90f, 0f, 0f));
		DebugRender.DrawConeCircle3D(cone.m_Origin, rotation, end, radius, colour, 16);
	}
	public static void DrawMarker3D(Vector3 position, float size, Color colour)
	{
		DebugRender.DrawLine3D(position + Vector3.up * size, position - Vector3.up * size, colour, 0.5f);
		DebugRender.DrawLine3D(position + Vector3.forward * size, position - Vector3.forward * size, colour, 0.5f);
		DebugRender.DrawLine3D(position + Vector3.left * size, position - Vector3.left * size, colour, 0.5f);
	}
	public static void DrawMarker2D(Vector2 position, float size, Color colour)
	{
		// The horizontal arm is scaled by height over width, as in DrawCircle2D, so both arms look
		// the same length.
		float aspect = (float)Screen.height / (float)Screen.width;
		DebugRender.DrawLine2D(position + Vector2.up * size, position - Vector2.up * size, colour);
		DebugRender.DrawLine2D(position + Vector2.right * size * aspect, position - Vector2.right * size * aspect, colour);
	}
	public static void DrawRect2D(Rect rect, Color colour, bool correctAspect = true)
	{
		if (correctAspect)
		{
			// Width shrinks by height over width around the same center: 0.2 wide at 1920 by 1080
			// becomes 0.1125 wide. Height and top edge stay the same.
			float aspect = (float)Screen.height / (float)Screen.width;
			float width = rect.width * aspect;
			rect.Set(rect.center.x - width * 0.5f, rect.yMin, width, rect.height);
		}
		Vector2 topLeft = new Vector2(rect.xMin, rect.yMin);
		Vector2 topRight = new Vector2(rect.xMax, rect.yMin);
		Vector2 bottomLeft = new Vector2(rect.xMin, rect.yMax);
		Vector2 bottomRight = new Vector2(rect.xMax, rect.yMax);
		DebugRender.DrawLine2D(topLeft, topRight, colour);
		DebugRender.DrawLine2D(topLeft, bottomLeft, colour);
		DebugRender.DrawLine2D(bottomLeft, bottomRight, colour);
		DebugRender.DrawLine2D(topRight, bottomRight, colour);
	}
	public static void DrawBoundingBox(Bounds bounds, Vector3 position, Quaternion rotation, Color colour, float duration = 0.5f)
	{
		Vector3[] corners = new Vector3[8];
		// Corners are taken relative to the bounds center, so after rotating they are placed
		// around position and the original center is dropped. Indices 0-3 are the bottom face and
		// 4-7 the top face, in the same order.
		corners[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z) - bounds.center;
		corners[1] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z) - bounds.center;
		corners[2] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z) - bounds.center;
		corners[3] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z) - bounds.center;
		corners[4] = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z) - bounds.center;
		corners[5] = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z) - bounds.center;
		corners[6] = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z) - bounds.center;
		corners[7] = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z) - bounds.center;
		for (int i = 0; i < 8; i++)
		{
			corners[i] = rotation * corners[i] + position;
		}
		// Four bottom edges, four top edges, then the four verticals joining matching corners.
		DebugRender.DrawLine3D(corners[0], corners[1], colour, duration);
		DebugRender.DrawLine3D(corners[1], corners[2], colour, duration);
		DebugRender.DrawLine3D(corners[2], corners[3], colour, duration);
		DebugRender.DrawLine3D(corners[3], corners[0], colour, duration);
		DebugRender.DrawLine3D(corners[4], corners[5], colour, duration);
		DebugRender.DrawLine3D(corners[5], corners[6], colour, duration);
		DebugRender.DrawLine3D(corners[6], corners[7], colour, duration);
		DebugRender.DrawLine3D(corners[7], corners[4], colour, duration);
		DebugRender.DrawLine3D(corners[0], corners[4], colour, duration);
		DebugRender.DrawLine3D(corners[1], corners[5], colour, duration);
		DebugRender.DrawLine3D(corners[2], corners[6], colour, duration);
		DebugRender.DrawLine3D(corners[3], corners[7], colour, duration);
	}
	public static void DrawBoundingBox(Bounds bounds, Color colour)
	{
		// Axis-aligned world-space version, using the default 0.5 second editor duration.
		Vector3[] corners = new Vector3[8];
		corners[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
		corners[1] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
		corners[2] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
		corners[3] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
		corners[4] = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
		corners[5] = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
		corners[6] = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);
		corners[7] = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
		DebugRender.DrawLine3D(corners[0], corners[1], colour, 0.5f);
		DebugRender.DrawLine3D(corners[1], corners[2], colour, 0.5f);
		DebugRender.DrawLine3D(corners[2], corners[3], colour, 0.5f);
		DebugRender.DrawLine3D(corners[3], corners[0], colour, 0.5f);
		DebugRender.DrawLine3D(corners[4], corners[5], colour, 0.5f);
		DebugRender.DrawLine3D(corners[5], corners[6], colour, 0.5f);
		DebugRender.DrawLine3D(corners[6], corners[7], colour, 0.5f);
		DebugRender.DrawLine3D(corners[7], corners[4], colour, 0.5f);
		DebugRender.DrawLine3D(corners[0], corners[4], colour, 0.5f);
		DebugRender.DrawLine3D(corners[1], corners[5], colour, 0.5f);
		DebugRender.DrawLine3D(corners[2], corners[6], colour, 0.5f);
		DebugRender.DrawLine3D(corners[3], corners[7], colour, 0.5f);
	}
	/// <summary>
	/// One queued segment; 2D entries carry z of 0.
	/// </summary>
	public struct LineInfo
	{
		public Vector3 Start;
		public Vector3 End;
		public Color Colour;
		/// <summary>
		/// Emits only a colour and two vertices, so it must run between GL.Begin(GL.LINES) and
		/// GL.End.
		/// </summary>
		public void Render()
		{
			GL.Color(this.Colour);
			GL.Vertex3(this.Start.x, this.Start.y, this.Start.z);
			GL.Vertex3(this.End.x, this.End.y, this.End.z);
		}
	}
}
