/*
 * Holds data for a rate boost: a building group, a percentage, and serializable per-group
 * thresholds that pair a built count with a percentage increase.
 */
using System;
using UnityEngine;

public class GuestBotRateMultiplierComponent : MonoBehaviour
{
	[Serializable]
	public class CapturePointValue
	{
		public GuestBotRateMultiplierComponent.Group group;

		public int whenNumBuilt;

		public float percentageIncrease;
	}

	public enum Group : int
	{
		Any,
		PowerSource,
		PhotonCannon
	}

	public GuestBotRateMultiplierComponent.Group group;

	public int rateIncreasePercent;
}
