// SKELETON
public enum TUUITooltipType
{
}
