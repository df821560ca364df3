// SKELETON
public interface IItemData
{
}
