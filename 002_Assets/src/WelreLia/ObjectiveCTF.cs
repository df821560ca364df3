/*
 * Lists capture-the-flag events in pairs, one member per faction, numbered consecutively from
 * 825229313 to 825229332. Only the first value is explicit, so inserting or reordering a member
 * shifts every later value.
 */
namespace WelreLia
{
	public enum ObjectiveCTF
	{
		Flag_Spawned_Autobot = 825229313,
		Flag_Spawned_Decepticon,
		Flag_Taken_Autobot,
		Flag_Taken_Decepticon,
		Flag_Dropped_Autobot,
		Flag_Dropped_Decepticon,
		Flag_Captured_Autobot,
		Flag_Captured_Decepticon,
		Flag_Returned_Autobot,
		Flag_Returned_Decepticon,
		Flag_CaptureResetTimer_Autobot,
		Flag_CaptureResetTimer_Decepticon,
		Flag_ReturnResetTimer_Autobot,
		Flag_ReturnResetTimer_Decepticon,
		Flag_Spawn_Autobot,
		Flag_Spawn_Decepticon,
		Flag_Delivered_Autobot,
		Flag_Delivered_Decepticon,
		Flag_CaptureCheck_Autobot,
		Flag_CaptureCheck_Decepticon
	}
}
