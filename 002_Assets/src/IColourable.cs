// SKELETON
public interface IColourable
{
}
