// SKELETON
public class UIRefreshPlayerCombatPanelEvent
{
}
