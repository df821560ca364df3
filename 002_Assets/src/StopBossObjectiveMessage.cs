// SKELETON
public class StopBossObjectiveMessage
{
}
