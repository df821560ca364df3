/// <summary>
/// Slot counts None through Eight map to 0–8; Automatic is -1.
/// </summary>
public enum SlotCount {
Automatic = -1,
	None = 0,
	One,
	Two,
	Three,
	Four,
	Five,
	Six,
	Seven,
	Eight

}
