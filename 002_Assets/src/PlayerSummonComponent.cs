/*
 * Drives the recall. Pressing the Summon action starts it when recall is enabled and the ruleset
 * allows base recall, telling the server by RPC and dispatching a start event with the duration.
 * Clicking the left mouse button in game, or recall becoming disabled, cancels it both locally and
 * on the server. The server can block recall through SetDisableRecall.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;
using uLink;


public class PlayerSummonComponent : uLink.MonoBehaviour
{
	public float summonDuration = 10.0f;
	
	private bool summonActive = false;
	/// <summary>
	/// Copied from summonActive at the top of each Update, so it lags changes made later in that
	/// frame by one frame.
	/// </summary>
	public bool IsRecalling {get; private set;}

    private bool m_RecallDisabled = false;
	
    CombatEffect m_CombatEffect;
	// Use this for initialization
	private void Start () 
	{
        m_CombatEffect = GetComponent<CombatEffect>();
        if (m_CombatEffect == null)
        {
            Debug.LogError("PlayerSummonComponent::Start() failed to get CombatEffect");
        }
	}
    /// <summary>
    /// False without a CombatEffect, when recall was disabled by RPC, or while in a spawn area.
    /// </summary>
    private bool IsRecallEnabled()
    {
        if (m_CombatEffect == null)
        {
            return false;
        }
        if (m_RecallDisabled || m_CombatEffect.InSpawnArea())
        {
            return false;
        }

        return true;
    }

	private void Update () 
	{
		IsRecalling = summonActive;

        if(IsRecallEnabled() == false)
        {
			if(InputManager.IsActionPressed(InputToAction.ActionIndex.Summon, InputToAction.Context.InGame))
			{
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameRecallBlocked), true, 3);
			}

            if (summonActive)
            {
                CancelSummon();
            }
            return;
        }

		if(!summonActive && InputManager.IsActionPressed(InputToAction.ActionIndex.Summon, InputToAction.Context.InGame))
		{
            if (GameModeManager.Get().GameModeRuleset.canUseBaseRecall)
            {
                summonActive = true;
                networkView.RPC("StartSummonTimer", uLink.RPCMode.Server);

                InteractStartEvent recallActivate = new InteractStartEvent();
                recallActivate.duration = summonDuration;

                EventDispatcher.instance.DispatchEvent(recallActivate);
            }
            else
            {
                IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameNoBaseRecall), true, 3);
            }
		}
		
		if(summonActive && InputManager.CurrentContext() == InputToAction.Context.InGame && Input.GetMouseButton(0))
		{
			CancelSummon();
		}
		
	}

    private void CancelSummon()
    {
        if (summonActive)
        {
            // Resets local state and fires the stop event first, then asks the server to do the
            // same.
            CancelSummonTimer();
            networkView.RPC("CancelSummonTimer", uLink.RPCMode.Server);
        }
    }

	[RPC] private void CancelSummonTimer()
	{
		summonActive = false;
		InteractStopEvent recallCancel = new InteractStopEvent();
		EventDispatcher.instance.DispatchEvent(recallCancel);

	}

    [RPC]
    private void SetDisableRecall(bool disabled)
    {
        m_RecallDisabled = disabled;
    }
}
