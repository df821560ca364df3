// SKELETON
public class UIModuleInfoProvider
{
}
