// SKELETON
public class ModulesChangedEvent
{
}
