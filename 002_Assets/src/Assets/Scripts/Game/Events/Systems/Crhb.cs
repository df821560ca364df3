global using InitJoinQueue = Assets.Scripts.Game.Events.Systems.Crhb;
global using UIMatchmakingJoinQueueEvent = Assets.Scripts.Game.Events.Systems.Crhb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Payload-less system event; the type alone is the signal.
	/// </summary>
	public class Crhb : Cueb
	{
	}
}
