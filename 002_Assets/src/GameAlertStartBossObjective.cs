/// <summary>The raid's boss objective started.</summary>
public class GameAlertStartBossObjective : TUUIEvent
{
}
