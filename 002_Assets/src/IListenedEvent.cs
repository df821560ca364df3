// SKELETON
public interface IListenedEvent<T1, T2>
{
}
