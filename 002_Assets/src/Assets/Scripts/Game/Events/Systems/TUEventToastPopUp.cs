/*
 * Abstract base that holds the shared toast options. Because EventDispatcher walks base types,
 * dispatching any subclass also reaches listeners registered for this type.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public abstract class TUEventToastPopUp : TUUIEvent
	{
		public TUUIToastPopUp.ToastType toastType;

		public bool singleInstance;

		public bool singleInstanceDontOverwrite;

		public bool overrideAny;
	}
}
