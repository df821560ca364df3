// SKELETON
public class UIPublicMissionActiveEvent
{
}
