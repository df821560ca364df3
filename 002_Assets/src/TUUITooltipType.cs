/// <summary>Kinds of tooltip the tooltip scene shows.</summary>
public enum TUUITooltipType
{
    Default,
}
