// SKELETON
public class UpdateMiningObjectiveMessage
{
}
