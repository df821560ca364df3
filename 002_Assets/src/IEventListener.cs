// SKELETON
public interface IEventListener<T>
{
}
