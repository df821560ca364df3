/// <summary>The local player's base recall was cancelled.</summary>
public class SummonCancelEvent : Cueb
{
}
