// SKELETON
public class GameAlertStopBossObjective
{
}
