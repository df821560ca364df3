global using UIHUDElementAddEvent = Assets.Scripts.Game.Events.Systems.Cpjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event referencing a HUD element trigger.
	/// </summary>
	public class Cpjb : Cueb
	{
		public LogicHUDElementTrigger hudElementTrigger;
	}
}
