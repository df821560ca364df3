/*
 * Component holding one TextID, displayName, with no behaviour of its own.
 */
using UnityEngine;

public class NPCDisplayName : MonoBehaviour {
	
	public TextID displayName;
	
}
