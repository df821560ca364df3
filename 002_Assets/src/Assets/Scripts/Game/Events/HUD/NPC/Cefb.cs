global using RemoveSelectorHUDMessage = Assets.Scripts.Game.Events.HUD.NPC.Cefb;
global using UISetSelectedHudObjectEvent = Assets.Scripts.Game.Events.HUD.NPC.Cefb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.HUD.NPC
{
	/// <summary>
	/// HUD event carrying only the owning game object.
	/// </summary>
	public class Cefb : Cueb
	{
		public GameObject owningObject;
	}
}
