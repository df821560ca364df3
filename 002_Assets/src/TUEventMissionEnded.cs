/// <summary>A public mission ended: its results toast was set up.</summary>
public class TUEventMissionEnded : TUUIEvent
{
}
