/*
 * Shows team deathmatch kill counts against their kill limits. The limits are written once in
 * Start, ordered by the local faction, and the kill counts are refreshed every frame once both
 * score labels are assigned.
 */
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarTDM : MonoBehaviour
{
	[HideInInspector]
	public UILabel autobotScoreLabelComponent;
	[HideInInspector]
	public UILabel decepticonScoreLabelComponent;

	public UILabel leftTargetLabel;
	public UILabel rightTargetLabel;

	private void Start()
	{
		int autobotScoreTarget = IGameUI.GetAutobotKillsMax();
		int decepticonScoreTarget = IGameUI.GetDecepticonKillsMax();
		Faction localPlayerFaction = IGameUI.GetFactionClient();

		// The left label shows the local team's kill limit. Any faction other than Autobot gets
		// the Decepticon limit on the left.
		if (localPlayerFaction == Faction.AUTOBOT)
		{
			leftTargetLabel.text = string.Format("/{0}", autobotScoreTarget);
			rightTargetLabel.text = string.Format("/{0}", decepticonScoreTarget);
		}
		else
		{
			leftTargetLabel.text = string.Format("/{0}", decepticonScoreTarget);
			rightTargetLabel.text = string.Format("/{0}", autobotScoreTarget);
		}
	}

	private void Update()
	{
		// Unity null checks; the kill counts stay blank until both labels are assigned.
		if (!autobotScoreLabelComponent || !decepticonScoreLabelComponent)
		{
			return;
		}
		autobotScoreLabelComponent.text = IGameUI.GetAutobotKills().ToString();
		decepticonScoreLabelComponent.text = IGameUI.GetDecepticonKills().ToString();
	}
}
