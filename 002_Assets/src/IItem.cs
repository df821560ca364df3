/// <summary>Something that can drop as loot.</summary>
public interface IItem
{
}
