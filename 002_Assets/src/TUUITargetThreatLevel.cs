/*
 * Shows a threat icon for whichever player or NPC source is assigned, hiding it below level 1 and
 * otherwise picking the sprite by level. Work is done only when the level changes, and when both
 * sources are set the npcClient value wins.
 */
using UnityEngine;

public class TUUITargetThreatLevel : MonoBehaviour
{
	public UISprite threatIconSprite;

	[HideInInspector]
	public PlayerControlProxy playerControlClient;

	[HideInInspector]
	public NPCClient npcClient;

	private int currentThreat;
    private void Update()
	{
		int num = 0;
		if (this.playerControlClient)
		{
			num = this.playerControlClient.GetThreatLevel();
		}
		if (this.npcClient)
		{
			num = this.npcClient.GetThreatLevel();
		}
		if (num != this.currentThreat)
		{
			this.currentThreat = num;
			if (this.currentThreat < 1)
			{
				if (this.threatIconSprite.gameObject.activeSelf)
				{
					this.threatIconSprite.gameObject.SetActive(false);
				}
			}
			else if (!this.threatIconSprite.gameObject.activeSelf)
			{
				this.threatIconSprite.gameObject.SetActive(true);
			}
			// The sprite name is set even when the icon is hidden; for example, level 3 gives
			// "HUD_Icon_Threat_3".
			this.threatIconSprite.spriteName = "HUD_Icon_Threat_" + num;
		}
	}
}
