/*
 * Objective event carrying a list of NPCSpawnSequence components, an icon name and an objective
 * TextID.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Events.Systems
{
	public class StartWavesObjectiveMessage : TUUIEvent
	{
		public List<NPCSpawnSequence> spawnSequenceComponents;
		
		public string icon;

		public TextID Objective;
	}
}
