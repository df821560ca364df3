// SKELETON
public class TUUIEvent_DisplayPrepMessageTrigger
{
}
