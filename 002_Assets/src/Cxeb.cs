/// <summary>
/// Empty TUUIEvent subclass with no fields; listeners react to its type alone.
/// </summary>
public class Cxeb : TUUIEvent
{
}
