/// <summary>
/// Contract for adding and removing listeners and for emitting events that carry one parameter.
/// </summary>
public interface IEventEmitter<TListener, TEventParameter>
{
void RegisterListener(TListener listener);
void UnregisterListener(TListener listener);
void EmitEvent(TEventParameter parameter);
}
