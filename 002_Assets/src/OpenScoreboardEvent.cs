/// <summary>Asks the results screen to show the scoreboard.</summary>
public class OpenScoreboardEvent : TUUIEvent
{
}
