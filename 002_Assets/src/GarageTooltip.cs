// SKELETON
public class GarageTooltip
{
}
