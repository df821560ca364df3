/*
 * Base for components whose subclass callbacks call Activate to switch every listed object on;
 * nothing here switches them off.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ActivateOn : MonoBehaviour
{
	public List<GameObject> gameObjectsToActivate = new List<GameObject>();

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Activate()
	{
		foreach (GameObject target in this.gameObjectsToActivate)
		{
			target.SetActive(true);
		}
	}
}
