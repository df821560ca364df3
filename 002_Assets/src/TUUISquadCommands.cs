/*
 * Fades the squad command panel in while the squad voice command action is held in game and the
 * buff panel is closed, and fades it out otherwise; panelActive makes each fade play once per
 * change.
 */
using UnityEngine;

public class TUUISquadCommands : MonoBehaviour
{
	public TweenAlpha squadPanelAlpha;

	public bool panelActive;

	public TUUIBuffDetailInstanceManager BuffPanel;
    private void Start()
	{
	}

	private void Update()
	{
		if (this.BuffPanel == null)
		{
			return;
		}
		if (InputManager.IsActionHeld(InputToAction.ActionIndex.SquadVoiceCommand, InputToAction.InputContext.InGame) && !this.BuffPanel.panelActive)
		{
			if (!this.panelActive)
			{
				this.squadPanelAlpha.Play(true);
				this.panelActive = true;
			}
		}
		else if (this.panelActive)
		{
			this.squadPanelAlpha.Play(false);
			this.panelActive = false;
		}
	}
}
