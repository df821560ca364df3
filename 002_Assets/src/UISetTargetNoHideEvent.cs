// SKELETON
public class UISetTargetNoHideEvent
{
}
