// SKELETON
public class UIEventPublicMissionDisplayMessage
{
}
