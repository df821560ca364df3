/*
 * Maps an NPC id to a prefab root name taken from an inspector list.
 */
using System;
using UnityEngine;
using WelreLia;

public class NPCList : MonoBehaviour
{
	[Serializable]
	public class Prefabs
	{
		public NPC uid;

		public NPCType leagacyEnum; // temporary

		public string prefabsRootName;
	}
		
	public Prefabs[] NPCs;
	
	public string GetNPCRootName(int npc)
	{
		// A uid in the NPC section is matched against uid, and any other value against the legacy
		// enum. The first match wins; no match logs an error and returns an empty string.
		if (UidUtils.IsUidInSection<NPC>(npc))
		{
			foreach (Prefabs c in NPCs)
			{
				if ((int)c.uid == npc)
				{
					return c.prefabsRootName;
				}
			}
		}
		else
		{
			foreach (Prefabs c in NPCs)
			{
				if ((int)c.leagacyEnum == npc)
				{
					return c.prefabsRootName;
				}
			}
		}

        Logging.Logger.Error(GameLog.NPC, "GetNPCRootName - NPC not found in NPCList, uid=" + npc + " npcType=" + (NPCType)npc + " uid=" + UidUtils.GetFullUidName(npc));
		return string.Empty;
	}
}
