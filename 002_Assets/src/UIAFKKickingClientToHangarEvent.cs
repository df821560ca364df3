// SKELETON
public class UIAFKKickingClientToHangarEvent
{
}
