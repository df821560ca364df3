// SKELETON
public interface IPreloadable
{
}
