// SKELETON
public class ModuleInfoUpdatedEventArg
{
}
