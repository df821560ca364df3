global using PhysicsUtils = PhysicsExtension;
global using RaycastUtils = PhysicsExtension;
global using SafeRaycasts = PhysicsExtension;
using UnityEngine;
using System;
using System.Collections.Generic;

public static class PhysicsExtension
{
	/// <summary>
	/// A tuning value; nothing in this file reads it.
	/// </summary>
	public static float MassToGravity = 133.33f;
	
	// These methods ignore trigger colliders.
	
	/// <summary>
	///  Checks whether any non-trigger collider overlaps the sphere.
	/// </summary>
	/// <param name="position">Center of the sphere</param>
	/// <returns>Whether a non-trigger collider overlaps the sphere</returns>

	public static bool CheckSphere_IgnoreTriggers (Vector3 position, float radius, int layerMask = Physics.DefaultRaycastLayers)
	{
		Collider[] overlapping = Physics.OverlapSphere(position, radius, layerMask);
		
		foreach (Collider col in overlapping)
		{
			if (!col.isTrigger)
			{
				return true;
			}
		}
		
		return false;
	}

	public static Collider[] OverlapSphere_IgnoreTriggers (Vector3 position, float radius, int layerMask = Physics.DefaultRaycastLayers)
	{
		Collider[] result = Physics.OverlapSphere(position, radius, layerMask);

		int numFound = 0;

		foreach (Collider col in result)
		{
			if (!col.isTrigger)
				result[numFound++] = col;
		}

		// Non-trigger colliders were moved to the front in their original order; the rest is cut
		// off.
		Array.Resize(ref result, numFound);

		return result;
	}
	
	/// <summary>
	/// Works like CheckSphere_IgnoreTriggers at bottomPosition, then sweeps the sphere up to topPosition.
	/// </summary>
	public static bool CheckCapsule_IgnoreTriggers (Vector3 bottomPosition, Vector3 topPosition, float radius, int layerMask = Physics.DefaultRaycastLayers)
	{
		// Check capsule ends
		if (CheckSphere_IgnoreTriggers(bottomPosition, radius, layerMask))
		{
			return true;
		}
		
		// Equal ends make the capsule a sphere already checked; a zero direction would also give
		// SphereCast nothing to sweep.
		if (topPosition != bottomPosition)
		{
			Vector3 direction = topPosition - bottomPosition;
			
			// Check collisions between the spheres
			// SphereCast does not report colliders the sphere already overlaps at its start, which
			// is why the bottom end is checked first. Trigger hits are skipped.
			foreach (RaycastHit hit in Physics.SphereCastAll(bottomPosition, radius, direction, direction.magnitude, layerMask))
			{
				if (!hit.collider.isTrigger)
					return true;
			}
		}
		
		return false;
	}

	public static Collider[] OverlapCapsule_IgnoreTriggers (Vector3 bottomPosition, Vector3 topPosition, float radius, int layerMask = Physics.DefaultRaycastLayers)
	{
		// Check capsule ends
		Collider[] result = OverlapSphere_IgnoreTriggers(bottomPosition, radius, layerMask);

		if (topPosition != bottomPosition)
		{
			Vector3 direction = topPosition - bottomPosition;

			// Check collisions between the spheres
			
			RaycastHit[] hits = Physics.SphereCastAll(bottomPosition, radius, direction, direction.magnitude, layerMask);

			if (hits.Length > 0)
			{
				// The HashSet removes colliders seen in both the end check and the sweep; the list
				// keeps their order.
				var colHash = new HashSet<Collider>(result);
				var colList = new List<Collider>(result);

				foreach (RaycastHit hit in hits)
				{
					if (!hit.collider.isTrigger && colHash.Add(hit.collider))
						colList.Add(hit.collider);
				}

				result = colList.ToArray();
			}
		}

		return result;
	}

	/// <summary>
	///  Linecast that skips the layers of the given faction's own players, passable geometry, weapons and barriers.
	/// </summary>
	/// <param name="start">Start of the line</param>
	/// <param name="end">End of the line</param>	
	/// <param name="faction">Faction of the line</param> 
	/// <param name="hit">Output: RaycastHit containing information about what was hit</param>
	/// <param name="weaponVolumesOnly">Also skip players, passable and weapon layers of both factions</param>
	/// <returns>Whether object was hit</returns>
	public static bool RaycastIgnoreFaction ( Vector3 start, Vector3 end, Faction faction, out RaycastHit hit, bool weaponVolumesOnly = false )
	{
		// Default layers leave out Ignore Raycast before the faction layers are cleared.
		int mask = Physics.DefaultRaycastLayers;
		
		// Any other faction keeps every layer in the default mask.
		switch ( faction )
		{
		case Faction.AUTOBOT :
			mask &= ~( Layers.AutobotPlayersBit | Layers.AutobotPassableBit | Layers.AutobotWeaponBit | Layers.AutobotBarrierBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit );
			break;
		case Faction.DECEPTICON :
			mask &= ~( Layers.DecepticonPlayersBit | Layers.DecepticonPassableBit | Layers.DecepticonWeaponBit | Layers.DecepticonBarrierBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit );
			break;
		default :
			break;
		}
		
		// Never hit faction weapon volumes
		if ( weaponVolumesOnly )
		{
			mask &= ~( Layers.AutobotPassableBit | Layers.DecepticonPassableBit | Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.AutobotWeaponBit | Layers.DecepticonWeaponBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit | Layers.NpcsBit );
		}
		
		// Trigger colliders are reported or not according to the project physics settings here,
		// unlike RaycastAllIgnoreFaction.
		return Physics.Linecast( start, end, out hit, mask );
	}
	
	/// <summary>
	///  Linecast along slopeRay for slopeDistance that skips players, NPCs, passable geometry and weapon volumes.
	/// </summary>
	/// <param name="slopeRay">Ray to cast along</param>
	/// <param name="slopeDistance">Length of the cast</param>	
	/// <param name="hit">Output: RaycastHit containing information about what was hit</param>
	/// <returns>Whether object was hit</returns>
	public static bool RaycastForSlope ( Ray slopeRay, float slopeDistance, out RaycastHit hit )
	{
		int mask = Physics.DefaultRaycastLayers;
		
		mask &= ~( Layers.AutobotPassableBit | Layers.DecepticonPassableBit | Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.AutobotWeaponBit | Layers.DecepticonWeaponBit | Layers.NpcPassableBit | Layers.NpcsBit );
		
		// slopeDistance is a length along the ray, so slopeRay.direction should be unit length.
		Vector3 end = slopeRay.origin + slopeRay.direction * slopeDistance;
		return Physics.Linecast( slopeRay.origin, end, out hit, mask );
	}
	
	/// <summary>
	///  Replacement for Physics.RaycastAll that skips the given faction's own layers
	///  and returns the nearest remaining hit.
	/// </summary>
	/// <param name="ray">Ray Being Cast</param>
	/// <param name="maxDistance">Distance To Cast Ray</param>	
	/// <param name="faction">Faction of the Ray</param> 
	/// <param name="hitOut">Output: RaycastHit containing information about what was hit</param>
	/// <param name="ignoreCollider">Ignore a Specific Collider</param>
	/// <param name="ignoreTooClose">Ignore Objects Too Close</param>	
	/// <param name="weaponVolumesOnly">Also skip weapon, player and boundary layers of both factions</param>
	/// <param name="playersOnly">Also skip passable layers of both factions</param>
	/// <returns>Whether object was hit</returns>
	public static bool RaycastAllIgnoreFaction ( Ray ray, float maxDistance, Faction faction, out RaycastHit hitOut, Collider ignoreCollider = null, float ignoreTooClose = -1.0f, bool weaponVolumesOnly = false, bool playersOnly = false )
	{
		// All layers, Ignore Raycast included, unlike RaycastIgnoreFaction.
		int mask = -1;
		
		switch ( faction )
		{
		case Faction.AUTOBOT :
			mask &= ~( Layers.AutobotPlayersBit | Layers.AutobotPassableBit | Layers.AutobotWeaponBit | Layers.AutobotBarrierBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit );
			break;
		case Faction.DECEPTICON :
			mask &= ~( Layers.DecepticonPlayersBit | Layers.DecepticonPassableBit | Layers.DecepticonWeaponBit | Layers.DecepticonBarrierBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit );
			break;
		default :
			break;
		}
		
		// Never hit faction weapon volumes
		if ( weaponVolumesOnly )
		{
			mask &= ~( Layers.AutobotWeaponBit | Layers.DecepticonWeaponBit | Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit | Layers.NpcsBit );
		}
		
		if ( playersOnly )
		{
			mask &= ~( Layers.AutobotPassableBit | Layers.DecepticonPassableBit );
		}
		
		RaycastHit[] allHits = Physics.RaycastAll(ray, maxDistance, mask);
		
		// RaycastAll returns hits unordered, so they are sorted to pick the nearest.
		Array.Sort(allHits, delegate(RaycastHit hit1, RaycastHit hit2) {
			return hit1.distance.CompareTo(hit2.distance);
		});
		
		foreach (RaycastHit hit in allHits)
		{
			if (hit.collider == ignoreCollider)
				continue;
			
			if (hit.collider.isTrigger)
				continue;
			
			// The default of -1 skips nothing, since distances are never negative.
			if (hit.distance < ignoreTooClose)
				continue;
			
			hitOut = hit;
			return true;
		}
		
		// An empty hit is written because out parameters must be set before returning.
		hitOut = new RaycastHit();
		return false;
	}
	
	/// <summary>
	///  Replacement for Physics.RaycastAll that skips the given faction's own layers
	///  and returns all remaining hits sorted by distance.
	/// </summary>
	/// <param name="ray">Ray Being Cast</param>
	/// <param name="maxDistance">Distance To Cast Ray</param>	
	/// <param name="faction">Faction of the Ray</param> 
	/// <param name="hitOut">Output: RaycastHits containing information about what was hit</param>
	/// <param name="ignoreCollider">Ignore a Specific Collider</param>
	/// <param name="ignoreTooClose">Ignore Objects Too Close</param>	
	/// <param name="weaponVolumesOnly">Also skip weapon, player and boundary layers of both factions</param>
	/// <param name="playersOnly">Also skip passable layers of both factions</param>
	/// <returns>Whether the raycast hit anything before filtering</returns>
	public static bool RaycastReturnAllIgnoreFaction ( Ray ray, float maxDistance, Faction faction, out RaycastHit[] hitOut, Collider ignoreCollider = null, float ignoreTooClose = -1.0f, bool weaponVolumesOnly = false, bool playersOnly = false )
	{
		int mask = -1;
		
		switch ( faction )
		{
		case Faction.AUTOBOT :
			// Unlike RaycastAllIgnoreFaction, the faction's own player layer is kept here.
			mask &= ~( Layers.AutobotPassableBit | Layers.AutobotWeaponBit | Layers.PlayerBoundaryBit | Layers.AutobotBarrierBit | Layers.NpcPassableBit );
			break;
		case Faction.DECEPTICON :
			mask &= ~( Layers.DecepticonPassableBit | Layers.DecepticonWeaponBit | Layers.PlayerBoundaryBit | Layers.DecepticonBarrierBit | Layers.NpcPassableBit );
			break;
		default :
			break;
		}
		
		// Never hit faction weapon volumes
		if ( weaponVolumesOnly )
		{
			mask &= ~( Layers.AutobotWeaponBit | Layers.DecepticonWeaponBit | Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.PlayerBoundaryBit | Layers.NpcPassableBit | Layers.NpcsBit );
		}
		
		if ( playersOnly )
		{
			mask &= ~( Layers.AutobotPassableBit | Layers.DecepticonPassableBit );
		}
		
		RaycastHit[] allHits = Physics.RaycastAll(ray, maxDistance, mask);
		
		Array.Sort(allHits, delegate(RaycastHit hit1, RaycastHit hit2) {
			return hit1.distance.CompareTo(hit2.distance);
		});
		
		List<RaycastHit> returnMe = new List<RaycastHit>(allHits);
		
		// Runs backwards so RemoveAt does not shift entries not yet checked.
		for( int i = returnMe.Count - 1; i >= 0; --i )
		{
			if ( returnMe[i].collider == ignoreCollider )
			{
				returnMe.RemoveAt(i);
			}
			else
			
			if ( returnMe[i].collider.isTrigger )
			{
				returnMe.RemoveAt(i);
			}
			else
			
			if ( returnMe[i].distance < ignoreTooClose )
			{
				returnMe.RemoveAt(i);
			}	
		}
		
		hitOut = returnMe.ToArray();
		// True if anything was hit, even when every hit was filtered out, so hitOut can be empty
		// when this is true.
		return ( allHits.Length != 0 );
	}
	
	/// <summary>
	/// Solves |sphereCenter + t*e|^2 = r^2 with the ray starting at the origin, and returns t along
	/// e from sphereCenter. A negative discriminant is returned as is.
	/// </summary>
	public static float RaySphereIntersection (Vector3 sphereCenter, Vector3 rayOriginToDirection, float sphereRadius, out Vector3 intersectionPoint)
	{
		Vector3 e = rayOriginToDirection;
		
		// Quadratic coefficients
		float quadA = Vector3.Dot(e, e);
		float quadB = 2.0f * Vector3.Dot(e, sphereCenter);
		float quadC = Vector3.Dot(sphereCenter, sphereCenter) - sphereRadius * sphereRadius;

		float discriminant = quadB * quadB - 4.0f * quadA * quadC;

		intersectionPoint = sphereCenter;

		if (discriminant < 0.0000f)
			return discriminant; // doesn't intersect
		
		float squareDiscriminant = Mathf.Sqrt(discriminant);
		float q;

		// Picking the sign that matches quadB avoids subtracting close numbers; the second root
		// comes from quadC / q.
		if (quadB < 0.0f)
		{
			q = (-quadB - squareDiscriminant) / 2.0f;
		}
		else
		{
			q = (-quadB + squareDiscriminant) / 2.0f;
		}

		float tvalue1 = q / quadA;
		float tvalue2 = quadC / q;

		if ( tvalue1 > tvalue2 )
		{
			float swap = tvalue1;
			tvalue1 = tvalue2;
			tvalue2 = swap;
		}
		
		// Both roots behind the start: a negative t is returned and the point stays at
		// sphereCenter.
		if (tvalue2 < 0.0f)
			return tvalue2;
		
		// The start is inside the sphere, so the far root is the exit point.
		if (tvalue1 < 0.0f)
		{
			intersectionPoint = intersectionPoint + e * tvalue2;
			return tvalue2;
		}

		intersectionPoint = intersectionPoint + e * tvalue1;
		return tvalue1;
	}
	
	// Projects point onto the line through lineStart and lineEnd
	public static Vector3 ClosestPointOnLine (Vector3 point, Vector3 lineStart, Vector3 lineEnd)
	{
		Vector3 ab = lineEnd - lineStart;
		// t is not clamped, so the point can lie past either end. Equal ends divide by zero.
		float t = Vector3.Dot(point - lineStart, ab) / ab.sqrMagnitude;
		
		return lineStart + t * ab;
	}
}
