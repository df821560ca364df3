/// <summary>Base of events sent on the Creb bus.</summary>
public class CrebEvent : Cueb
{
}
