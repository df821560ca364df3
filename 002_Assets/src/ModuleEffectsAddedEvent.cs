// SKELETON
public class ModuleEffectsAddedEvent
{
}
