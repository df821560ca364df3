/*
 * Only holds inspector-set values: a prefab, one spawn point object per faction and a height
 * value.
 */
using uLink;
using UnityEngine;

public class DropShipSpawnComponent : uLink.MonoBehaviour
{
	public GameObject prefab;

	public GameObject spawnPointAutobot;

	public GameObject spawnPointDecepticon;

	public float heightDestination = 50f;
}
