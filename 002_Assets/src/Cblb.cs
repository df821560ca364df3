global using TUUITooltipType = Cblb;
/// <summary>Which kind of tooltip a tooltip source opens.</summary>
public enum Cblb
{
    Default,
    Groundbridge,
    GroundbridgeTier,
}
