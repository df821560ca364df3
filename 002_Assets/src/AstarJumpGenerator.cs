/*
 * Small helper structs for averaging paired points and for keeping the widest pair of node edges;
 * the AstarJumpGenerator component has no members.
 */
using UnityEngine;
using Pathfinding;
using System;

public struct PointPairAverage {
	private Vector3 n1PointTotal;
	private Vector3 n2PointTotal;
	public Int32 avgCount;
	public Vector3 N1Point {
		get { return n1PointTotal/avgCount; }
	}
	public Vector3 N2Point {
		get { return n2PointTotal/avgCount; }
	}
	public void AddToAverage(Vector3 n1Point, Vector3 n2Point) {
		n1PointTotal += n1Point;
		n2PointTotal += n2Point;
		avgCount++;
	}
}

public struct EdgePair {
	public Vector3 n1Left;
	public Vector3 n1Right;
	public Vector3 n2Left;
	public Vector3 n2Right;
	public EdgePair(Vector3 n1Left, Vector3 n1Right, Vector3 n2Left, Vector3 n2Right) {
		this.n1Left = n1Left;
		this.n1Right = n1Right;
		this.n2Left = n2Left;
		this.n2Right = n2Right;
	}
	Single Quality {
		get { return Vector3.Distance(n1Left, n1Right) + Vector3.Distance(n2Left, n2Right); }
	}
	public void ReplaceIfBetter(EdgePair other) {
		// A NaN n1Left marks an empty pair that any candidate replaces; otherwise the summed edge
		// widths decide, e.g. a pair at 1+2=3 is replaced by one at 2+2=4.
		if(Vector3Extensions.IsNaN(n1Left) || other.Quality > Quality) this = other;
	}
}

[ExecuteInEditMode]
public class AstarJumpGenerator : MonoBehaviour {
}
