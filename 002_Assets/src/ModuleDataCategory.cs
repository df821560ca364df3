/// <summary>The category view of module data: a module is a game item, found by uid in the item database.</summary>
public interface ModuleDataCategory : IGameItem
{
}
