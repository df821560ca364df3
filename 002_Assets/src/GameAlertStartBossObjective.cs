// SKELETON
public class GameAlertStartBossObjective
{
}
