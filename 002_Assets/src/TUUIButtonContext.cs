/*
 * Holds one arbitrary object on a UI game object, in a public field that other code reads and
 * sets.
 */
using UnityEngine;

public class TUUIButtonContext : MonoBehaviour
{
	public object context;
}
