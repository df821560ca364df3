namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a chat prompt type.
	/// </summary>
	public class CancelToastEvent : Cueb
	{
		public TUUIChat.promptTypes type;
	}
}
