/// <summary>An event that listeners of type TListener subscribe to.</summary>
public interface IListenedEvent<TListener, TEventParameter>
{
}
