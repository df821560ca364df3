// SKELETON
public class UISetPublicMissionProgressEvent
{
}
