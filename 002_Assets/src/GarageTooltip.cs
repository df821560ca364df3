/// <summary>
/// The garage's slot tooltip. A slot tells which kind it shows through its "TooltipType" value in
/// the data store.
/// </summary>
public static class GarageTooltip
{
	public enum TooltipType
	{
		type_hint,
		type_extra_items,
	}
}
