// SKELETON
public class ModuleUtils
{
}
