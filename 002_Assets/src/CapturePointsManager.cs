/*
 * Mirrors active capture points sent by RPC: each call resolves a network view ID to its capture
 * point, updates the shared list, then updates the minimap.
 */
#pragma warning disable 219,414,649
using System.Collections.Generic;
using UnityEngine;

public class CapturePointsManager : uLink.MonoBehaviour
{
	public List<KOTHCapturePointComponent> capturePoints = new List<KOTHCapturePointComponent>();

	[RPC]
	void SetCapturePointActive(uLink.NetworkViewID aNetworkViewID)
	{
		KOTHCapturePointComponent capturePoint = uLink.NetworkView.Find(aNetworkViewID).GetComponent<KOTHCapturePointComponent>();
		capturePoints.Add(capturePoint);

		// Update minimap
		IGameUI.SetKOTHCapturePointActive(capturePoint);
    }

	[RPC]
	void SetCapturePointInactive(uLink.NetworkViewID aNetworkViewID)
	{
		KOTHCapturePointComponent capturePoint = uLink.NetworkView.Find(aNetworkViewID).GetComponent<KOTHCapturePointComponent>();
		// Removing a point that was never added leaves the list unchanged, but the minimap is
		// still told.
		capturePoints.Remove(capturePoint);

		// Update minimap
		IGameUI.SetKOTHCapturePointInactive(capturePoint);
	}
}
