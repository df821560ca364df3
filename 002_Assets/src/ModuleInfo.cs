// SKELETON
public class ModuleInfo
{
}
