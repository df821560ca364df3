global using ChatPromptEvent = Assets.Scripts.Game.Events.Systems.Cnhb;
global using CBEventCancelToast = Assets.Scripts.Game.Events.Systems.Cnhb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a chat prompt type.
	/// </summary>
	public class Cnhb : Cueb
	{
		public TUUIChat.promptTypes type;
	}
}
