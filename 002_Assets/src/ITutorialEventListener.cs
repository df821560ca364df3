/// <summary>
/// Receiver for tutorial events that carry a parameter of the chosen type.
/// </summary>
public interface ITutorialEventListener<TEventParameter>
{
	void EventFired(TEventParameter p0);
}
