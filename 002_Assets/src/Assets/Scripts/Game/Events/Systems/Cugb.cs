global using UISetPublicMissionDataEvent = Assets.Scripts.Game.Events.Systems.Cugb;
global using GameAlertPublicMissionSetDisplayData = Assets.Scripts.Game.Events.Systems.Cugb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// HUD text id, bar colour and icon index.
	/// </summary>
	public class Cugb : TUUIEvent
	{
		public TextID textHUDId;

		public Color barColour;

		public int iconIdx;
	}
}
