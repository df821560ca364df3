/// <summary>Listens for events carrying a TEventParameter: the tutorial listener's EventFired under the bus' name.</summary>
public interface IEventListener<TEventParameter> : ITutorialEventListener<TEventParameter>
{
}
