/*
 * Objective event carrying a list of HealthComponents, an icon name and an objective TextID.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Events.Systems
{
	public class StartGeneratorObjectiveMessage : TUUIEvent
	{
		public List<HealthComponent> healthComponents;
		
		public string icon;

		public TextID Objective;
	}
}
