// SKELETON
public interface IItem
{
}
