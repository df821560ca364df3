/*
 * Draws an arrow from a start point along a direction vector. The shaft is one ray, and two
 * shorter barbs leave the tip angled back toward the start. The Gizmo overloads draw through
 * Gizmos, so they belong in gizmo callbacks. The Debug overloads use Debug.DrawRay for scene-view
 * lines.
 */
using UnityEngine;

public static class DrawArrow
{
	public static void ForGizmo(Vector3 from, Vector3 direction, float scale = 0.25f, float angles = 20f)
	{
		Gizmos.DrawRay(from, direction);

		// LookRotation turns local forward onto direction. The extra yaw of 180 plus or minus
		// angles degrees flips that forward back toward the start and opens it sideways, giving
		// unit vectors for the two barbs.
		var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + angles, 0) * new Vector3(0, 0, 1);
		var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - angles, 0) * new Vector3(0, 0, 1);

		// Barb length is scale times the shaft length. Example: a 4-unit direction with scale 0.25
		// gives 1-unit barbs at 20 degrees either side of the reversed direction.
		Gizmos.DrawRay(from + direction, left * direction.magnitude * scale);
		Gizmos.DrawRay(from + direction, right * direction.magnitude * scale);
	}

	public static void ForGizmo(Vector3 from, Vector3 direction, Color color, float scale = 0.25f, float angles = 20f)
	{
		// Gizmos.color stays set for any later gizmo calls as well.
		Gizmos.color = color;
		Gizmos.DrawRay(from, direction);

		var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + angles, 0) * new Vector3(0, 0, 1);
		var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - angles, 0) * new Vector3(0, 0, 1);

		Gizmos.DrawRay(from + direction, left * direction.magnitude * scale);
		Gizmos.DrawRay(from + direction, right * direction.magnitude * scale);
	}



	public static void ForDebug(Vector3 from, Vector3 direction, float scale = 0.25f, float angles = 20f)
	{
		Debug.DrawRay(from, direction);

		var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + angles, 0) * new Vector3(0, 0, 1);
		var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - angles, 0) * new Vector3(0, 0, 1);

		Debug.DrawRay(from + direction, left * direction.magnitude * scale);
		Debug.DrawRay(from + direction, right * direction.magnitude * scale);
	}

	public static void ForDebug(Vector3 from, Vector3 direction, Color color, float scale = 0.25f, float angles = 20f)
	{
		Debug.DrawRay(from, direction, color);

		var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + angles, 0) * new Vector3(0, 0, 1);
		var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - angles, 0) * new Vector3(0, 0, 1);

		Debug.DrawRay(from + direction, left * direction.magnitude * scale);
		Debug.DrawRay(from + direction, right * direction.magnitude * scale);
	}
}
