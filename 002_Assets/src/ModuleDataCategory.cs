/// <summary>The category view of module data.</summary>
public interface ModuleDataCategory
{
}
