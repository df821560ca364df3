/// <summary>The local player's bot changed.</summary>
public class PlayerBotChangedEventArg : TUUIEvent
{
}
