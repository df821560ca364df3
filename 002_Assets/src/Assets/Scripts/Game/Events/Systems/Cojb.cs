global using UIWaitForPlayerOppopsingSideJoinedEvent = Assets.Scripts.Game.Events.Systems.Cojb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a uLink network view id.
	/// </summary>
	public class Cojb : Cueb
	{
		public uLink.NetworkViewID viewID;
	}
}
