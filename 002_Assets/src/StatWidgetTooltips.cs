// SKELETON
public class StatWidgetTooltips
{
}
