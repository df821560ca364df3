// SKELETON
public class StopMiningObjectiveMessage
{
}
