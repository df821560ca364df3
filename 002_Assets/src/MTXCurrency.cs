using System;

[Serializable]
public enum MTXCurrency
{
	/// <summary>
	/// Each member's Cwi string matches its name.
	/// </summary>
	[Cwi("RMTC")]
	RMTC,
	[Cwi("IGC_AUTOBOT")]
	IGC_AUTOBOT,
	[Cwi("IGC_DECEPTICON")]
	IGC_DECEPTICON,
	[Cwi("RWC")]
	RWC,
}
