global using SummonStartEvent = Assets.Scripts.Game.Events.Systems.Cajb;
global using TCMDInteractStart = Assets.Scripts.Game.Events.Systems.Cajb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Context trigger with a duration.
	/// </summary>
	public class Cajb : Cueb
	{
		public ContextTrigger contextTriggerComponent;

		public float duration;
	}
}
