/*
 * Marks a scene object with a decorator type set in the inspector.
 */
using UnityEngine;

public class NPCMapDecorator : MonoBehaviour {

	public enum Type
	{
		SniperPosition,
		Max
	}

    public Type type;

}
