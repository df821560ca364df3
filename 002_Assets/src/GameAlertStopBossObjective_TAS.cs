// SKELETON
public class GameAlertStopBossObjective_TAS
{
}
