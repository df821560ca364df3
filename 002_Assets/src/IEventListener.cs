/// <summary>Listens for events carrying a TEventParameter.</summary>
public interface IEventListener<TEventParameter>
{
}
