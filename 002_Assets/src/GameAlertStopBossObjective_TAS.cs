/// <summary>The boss objective of the TAS mode ended.</summary>
public class GameAlertStopBossObjective_TAS : TUUIEvent
{
}
