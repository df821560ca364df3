global using UIHUDElementUpdateEvent = Assets.Scripts.Game.Events.Systems.Cqjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event referencing a scorebar HUD element.
	/// </summary>
	public class Cqjb : Cueb
	{
		public TUUIScorebarDefenceV2HUDElement hudElement;
	}
}
