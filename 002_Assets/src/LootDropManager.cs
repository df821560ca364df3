/*
 * An empty MonoBehaviour whose only member is an empty public constructor.
 */
using UnityEngine;

public class LootDropManager : MonoBehaviour 
{	
	public LootDropManager()
	{
	}
}
