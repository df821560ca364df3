using System;

[Serializable]
public enum MTXCurrency
{
	/// <summary>
	/// Each member's WireName string matches its name.
	/// </summary>
	[WireName("RMTC")]
	RMTC,
	[WireName("IGC_AUTOBOT")]
	IGC_AUTOBOT,
	[WireName("IGC_DECEPTICON")]
	IGC_DECEPTICON,
	[WireName("RWC")]
	RWC,
}
