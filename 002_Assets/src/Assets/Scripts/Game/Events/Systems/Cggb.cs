global using TUUIEvent_AutoEquipPowerCore = Assets.Scripts.Game.Events.Systems.Cggb;
global using EVent_EquipTecIntegrator = Assets.Scripts.Game.Events.Systems.Cggb;
global using EquipPowerCoreEvent = Assets.Scripts.Game.Events.Systems.Cggb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Identifies a bot, an item and a slot number.
	/// </summary>
	public class Cggb : Cueb
	{
		public int botUID;

		public int itemUID;

		public int slotnum;
	}
}
