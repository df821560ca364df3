// SKELETON
public class TUUIEvent_DeployBot
{
}
