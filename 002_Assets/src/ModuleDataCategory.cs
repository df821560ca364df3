// SKELETON
public interface ModuleDataCategory
{
}
