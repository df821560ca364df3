/// <summary>The raid's boss objective ended.</summary>
public class GameAlertStopBossObjective : TUUIEvent
{
}
