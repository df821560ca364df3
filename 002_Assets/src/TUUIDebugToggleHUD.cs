/*
 * MonoBehaviour exposing a LayersToHide list of TUUILayer entries; its Update body is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIDebugToggleHUD : MonoBehaviour
{
	public List<TUUILayer> LayersToHide = new List<TUUILayer>();

	private void Update()
	{
	}
}
