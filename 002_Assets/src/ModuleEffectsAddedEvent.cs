/// <summary>A module's effects were added to a controller (sent once its chance test passed).</summary>
public class ModuleEffectsAddedEvent : TUUIEvent
{
}
