/*
 * Declares pathfinding enums and the graph and path-modifier interfaces. IPathModifier states
 * which ModifierData it takes and produces, plus a priority and its apply and pre-process steps.
 * INavmesh and IRaycastableGraph declare linecast overloads with optional start and end node
 * hints. INavmesh also adds vertex and bounding-tree access and nearest-node queries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public enum ColliderType
	{
		Sphere,
		Capsule,
		Ray,
	}

	/// <summary>
	/// All is -1, which sets every bit, so it contains each flag. Nodes (3) is StrictNodePath |
	/// NodePath, and Vector (12) is StrictVectorPath | VectorPath.
	/// </summary>
	[Flags]
	public enum ModifierData
	{
		All = -1,
		StrictNodePath = 1,
		NodePath = 2,
		StrictVectorPath = 4,
		VectorPath = 8,
		Original = 16,
		None = 0,
		Nodes = 3,
		Vector = 12,
	}

	public enum RayDirection
	{
		Up,
		Down,
		Both,
	}

	public interface IPathModifier
	{
		int Priority { get; set; }
		ModifierData input { get; }
		ModifierData output { get; }
		void ApplyOriginal(Path path);
		void Apply(Path path, ModifierData source);
		void PreProcess(Path path);
	}

	public enum NumNeighbours
	{
		Four,
		Eight,
	}

	public interface INavmesh
	{
		Int3[] vertices { get; set; }
		BBTree bbTree { get; set; }
		bool Linecast(Vector3 origin, Vector3 end);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, out GraphHitInfo hit);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, GraphNode endHint, out GraphHitInfo hit);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, GraphNode endHint);
		List<NNInfo> GetNearestAll(Vector3 position, NNConstraint constraint, GraphNode hint);
		List<NNInfo> GetNearestAllForce(Vector3 position, NNConstraint constraint);
	}

	public interface IUpdatableGraph
	{
		void UpdateArea(GraphUpdateObject update);
	}

	public interface ILayerMaskGraph
	{
		LayerMask Mask { get; }
	}

	public interface IRaycastableGraph
	{
		bool Linecast(Vector3 origin, Vector3 end);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint);
		bool Linecast(Vector3 origin, Vector3 end, GraphNode hint, out GraphHitInfo hit);
	}
}
