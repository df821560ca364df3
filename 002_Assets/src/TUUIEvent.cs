/// <summary>
/// Empty base class for every dispatched event. EventDispatcher's base-type walk stops below it, so
/// handlers registered for TUUIEvent receive only events whose runtime type is exactly TUUIEvent.
/// </summary>
public class TUUIEvent {

}
