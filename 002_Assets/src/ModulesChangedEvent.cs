/// <summary>A controller's module effects changed (one was removed).</summary>
public class ModulesChangedEvent : TUUIEvent
{
}
