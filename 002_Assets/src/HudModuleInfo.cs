// SKELETON
public class HudModuleInfo
{
}
