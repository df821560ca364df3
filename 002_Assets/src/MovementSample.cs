/*
 * Holds one timed movement record and compares, equates and hashes records by timestamp alone, so
 * samples sort chronologically and the other fields never affect ordering.
 */
using UnityEngine;

internal struct MovementSample : System.IComparable<MovementSample> {

	public double timeStamp;
	
	public float deltaTime;
	public Vector3 velocity;

	public bool robotForm;

	public MovementSample (double timeStampIn, float deltaTimeIn, Vector3 velocityIn, bool robotFormIn) {
		timeStamp = timeStampIn;
		deltaTime = deltaTimeIn;
		velocity = velocityIn;
		robotForm = robotFormIn;
	}

	public override bool Equals (object o) {
		if (o == null || !(o is MovementSample))
			return false;
		
		// Two samples with the same timestamp count as equal even when velocity, delta or form
		// differ.
		return this == (MovementSample)o;
	}
	public override int GetHashCode() {
		return timeStamp.GetHashCode();
	}

	/// <summary>
	/// Returns 1, -1 or 0 from the timestamp comparison; a NaN timestamp is neither greater nor
	/// less, so it yields 0.
	/// </summary>
	public int CompareTo (MovementSample cep) {
		if (this > cep)
			return 1;
		if (this < cep)
			return -1;
		return 0;
	}
	
	public static bool operator == (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp == c2.timeStamp; }
	
	public static bool operator != (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp != c2.timeStamp; }
	
	//Comparison booleans
	public static bool operator >= (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp >= c2.timeStamp; }
	
	public static bool operator <= (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp <= c2.timeStamp; }
	
	public static bool operator > (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp > c2.timeStamp; }
	
	public static bool operator < (MovementSample c1, MovementSample c2) 
	{ return c1.timeStamp < c2.timeStamp; }
}
