/*
 * Drives the client-side look of a king-of-the-hill capture point from uLink RPCs. SetState picks
 * which of four effect objects is shown, posts notifications and objectives, and calls
 * ChangeAnimation to choose the ground animation and area effect. SetCurrentControlValue scrubs
 * the ground animation by the control value and calls ChangeAnimation again when the value changes
 * sign. ChangeAnimation needs the local user's faction; until it is known, a coroutine polls for
 * it every two seconds and then retries.
 */
using UnityEngine;
using uLink;

public class KOTHCapturePointComponent : uLink.MonoBehaviour
{
	/// <summary>
	/// Set only when an owned state is entered and not cleared on other states, so the Neutral case
	/// can compare the last owner with the local faction.
	/// </summary>
	private Faction m_previousOwner = Faction.UNKNOWN;

	private GameObject m_currentEffect;

	public bool m_startActive;

	public GameObject m_autobotOwnedEffect;

	public GameObject m_decepticonOwnedEffect;

	public GameObject m_contestedEffect;

	public GameObject m_emptyEffect;

	private GameObject groundEffect;

	private BasicAnimator groundEffectBasicAnimator;

	public GameObject groundEffectPrefab;

	public float groundEffectSize = 10f;

	public float groundHeightOffset = 0.02f;

	public GameObject areaEmptyPrefab;

	public GameObject areaFriendPrefab;

	public GameObject areaEnemyPrefab;

	private VisualEffect areaEffect;

	private float previousControlValue;

	/// <summary>
	/// Stays UNKNOWN until TryGetFactionForAnimations resolves it; after that it is not refreshed.
	/// </summary>
	private Faction localUserFaction = Faction.UNKNOWN;

	public float m_scoreFreq;

	public int score;

	public GameplayFactionId favoursFaction;

	public MeteorTargetComponent meteorTarget;

	public float combatTime = 4f;

	public float combatPercentage = 0.05f;

	/// <summary>
	/// Signed value: its sign picks Autobot (zero or above) or Decepticon for unowned animations,
	/// and its magnitude sets the ground animation frame.
	/// </summary>
	public float currentControlValue;

	public float totalCaptureTime = 8f;

	public float totalUncaptureTime = 4f;

	public float totalDrainTime = 20f;

	public CapturePointState m_hillState = CapturePointState.Inactive;

	public KOTHCapturePointComponent.SiteID siteID;

	public TextID incomingMeteorMessage;

	public TextID spawnMessage;

	public TextID despawnMessage;

	public TextID autobotControlMessage;

	public TextID decepticonControlMessage;

	public TextID neutralControlMessage;

	public Faction GetPreviousOwner()
	{
		return this.m_previousOwner;
	}

	private void Start()
	{
		// All four effect objects must be assigned, because HideAll calls SetActive on each one
		// without a check.
		this.HideAll();
		if (this.groundEffectPrefab)
		{
			this.groundEffect = (GameObject)UnityEngine.Object.Instantiate(this.groundEffectPrefab);
			if (this.groundEffect)
			{
				this.groundEffect.transform.parent = this.transform;
				this.groundEffect.transform.localPosition = new Vector3(0f, this.groundHeightOffset, 0f);
				this.groundEffect.transform.localRotation = Quaternion.identity;
				// Dividing by the parent's own scale keeps the effect near groundEffectSize
				// across; with size 10 and a parent scale of 2, the local scale becomes 5.
				this.groundEffect.transform.localScale = new Vector3(this.groundEffectSize / this.transform.localScale.x, this.groundEffectSize / this.transform.localScale.y, this.groundEffectSize / this.transform.localScale.z);
				this.groundEffectBasicAnimator = this.groundEffect.GetComponent<BasicAnimator>();
			}
		}
	}

	private void HideAll()
	{
		this.m_autobotOwnedEffect.SetActive(false);
		this.m_decepticonOwnedEffect.SetActive(false);
		this.m_contestedEffect.SetActive(false);
		this.m_emptyEffect.SetActive(false);
	}

	[UnityEngine.RPC]
	protected void SetState(CapturePointState a)
	{
		// Repeated RPCs with the same state are ignored, so notifications and objectives do not
		// fire twice.
		if (this.m_hillState == a)
		{
			return;
		}
		// The old state decides below whether a move to Neutral came from ownership.
		CapturePointState hillState = this.m_hillState;
		this.m_hillState = a;
		switch (this.m_hillState)
		{
		case CapturePointState.AutobotOwned:
			this.m_currentEffect = this.m_autobotOwnedEffect;
			this.m_previousOwner = Faction.AUTOBOT;
			// The site name, such as "A", is the single format argument of the message.
			IGameUI.PrimaryNotification(LocalizedString.New(this.autobotControlMessage, new object[]
			{
				this.siteID.ToString()
			}), true, Bwk.ajws, Faction.AUTOBOT, "GUI/KOTH/AreaOccupied", null, null, TUUINotification.PriorityLevel.Low);
			this.ChangeAnimation();
			break;
		case CapturePointState.DecepticonOwned:
			this.m_currentEffect = this.m_decepticonOwnedEffect;
			this.m_previousOwner = Faction.DECEPTICON;
			IGameUI.PrimaryNotification(LocalizedString.New(this.decepticonControlMessage, new object[]
			{
				this.siteID.ToString()
			}), true, Bwk.ajws, Faction.DECEPTICON, "GUI/KOTH/AreaOccupied", null, null, TUUINotification.PriorityLevel.Low);
			this.ChangeAnimation();
			break;
		case CapturePointState.Contested:
			this.m_currentEffect = this.m_contestedEffect;
			this.ChangeAnimation();
			Objectives.SetObjective(822083597, 1);
			break;
		case CapturePointState.Neutral:
			this.m_currentEffect = this.m_emptyEffect;
			// The loss notice is shown only when an owner loses the point, not when a contested
			// point empties.
			if (hillState == CapturePointState.AutobotOwned || hillState == CapturePointState.DecepticonOwned)
			{
				IGameUI.PrimaryNotification(LocalizedString.New(this.neutralControlMessage, new object[]
				{
					this.siteID.ToString()
				}), true, Bwk.ajws, Faction.UNKNOWN, "GUI/KOTH/AreaUnoccupied", null, null, TUUINotification.PriorityLevel.Low);
				// Compares against the local faction as it is at this moment.
				if (this.m_previousOwner == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(false))
				{
					Objectives.SetObjective(822083598, 1);
				}
			}
			this.ChangeAnimation();
			break;
		// Any other state, Inactive included, shows no effect object, resets the ground animation
		// and removes the area effect.
		default:
			this.m_currentEffect = null;
			if (this.groundEffectBasicAnimator)
			{
				this.groundEffectBasicAnimator.PlayAnimation(WelreLia.Animation.Empty, 0f);
			}
			this.ChangeAreaEffect(null);
			break;
		}
		// Hiding everything after the switch leaves only the chosen effect on; with a null effect
		// all four stay hidden.
		this.HideAll();
		if (this.m_currentEffect)
		{
			this.m_currentEffect.SetActive(true);
		}
	}

	private void UpdateGroundEffect()
	{
		if (this.groundEffectBasicAnimator)
		{
			// In owned states the frame is inverted: a control of 0.3 gives normalised time 0.7,
			// while unowned states use 0.3.
			float num = Mathf.Abs(this.currentControlValue);
			if (this.m_hillState == CapturePointState.AutobotOwned || this.m_hillState == CapturePointState.DecepticonOwned)
			{
				num = 1f - num;
			}
			// Speed zero freezes playback so only the control value moves the frame.
			this.groundEffectBasicAnimator.SetSpeed(0f);
			this.groundEffectBasicAnimator.SetNormalisedTime(num);
		}
	}

	private void ChangeAnimation()
	{
		if (!this.groundEffectBasicAnimator)
		{
			return;
		}
		// Cancels any pending faction poll so at most one runs; this also stops every other
		// coroutine on this behaviour.
		base.StopAllCoroutines();
		if (this.localUserFaction == Faction.UNKNOWN)
		{
			base.StartCoroutine(this.TryGetFactionForAnimations());
			return;
		}
		Faction faction = this.localUserFaction;
		// The flag marks an owned state, which uses the Lose clips and the friend or enemy area
		// effect; unowned states use the Capture clips and the empty area effect. Green is chosen
		// when the faction matches the local one.
		bool flag = false;
		if (this.m_hillState == CapturePointState.AutobotOwned)
		{
			faction = Faction.AUTOBOT;
			flag = true;
		}
		else if (this.m_hillState == CapturePointState.DecepticonOwned)
		{
			faction = Faction.DECEPTICON;
			flag = true;
		}
		else if (this.currentControlValue >= 0f)
		{
			faction = Faction.AUTOBOT;
		}
		else
		{
			faction = Faction.DECEPTICON;
		}
		if (flag)
		{
			if (faction == this.localUserFaction)
			{
				this.groundEffectBasicAnimator.PlayAnimation(WelreLia.Animation.LoseGreen, 0f);
				this.ChangeAreaEffect(this.areaFriendPrefab);
				Objectives.SetObjective(822083600, 1);
			}
			else
			{
				this.groundEffectBasicAnimator.PlayAnimation(WelreLia.Animation.LoseRed, 0f);
				this.ChangeAreaEffect(this.areaEnemyPrefab);
				Objectives.SetObjective(822083601, 1);
			}
		}
		else
		{
			if (faction == this.localUserFaction)
			{
				this.groundEffectBasicAnimator.PlayAnimation(WelreLia.Animation.CaptureGreen, 0f);
			}
			else
			{
				this.groundEffectBasicAnimator.PlayAnimation(WelreLia.Animation.CaptureRed, 0f);
			}
			this.ChangeAreaEffect(this.areaEmptyPrefab);
		}
		// Runs after PlayAnimation so the new clip starts at the frame that matches the current
		// control value.
		this.UpdateGroundEffect();
	}

	private System.Collections.IEnumerator TryGetFactionForAnimations()
	{
		WaitForSeconds waitFS = new WaitForSeconds(2f);
		// The first check runs at once, but the yield still happens after a hit, so
		// ChangeAnimation runs two seconds after the faction resolves.
		while (this.localUserFaction == Faction.UNKNOWN)
		{
			this.localUserFaction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(false);
			yield return waitFS;
		}
		this.ChangeAnimation();
		yield break;
	}

	private void ChangeAreaEffect(GameObject a)
	{
		// The previous effect is stopped first; passing null only clears it.
		if (this.areaEffect)
		{
			this.areaEffect.Stop(true, false);
			this.areaEffect = null;
		}
		if (a)
		{
			this.areaEffect = VisualEffect.Play(a, base.gameObject, null, 0u, 1f, null);
		}
	}

	[UnityEngine.RPC]
	protected void SetCurrentControlValue(float a)
	{
		this.previousControlValue = this.currentControlValue;
		this.currentControlValue = a;
		this.UpdateGroundEffect();
		// Mathf.Sign returns 1 for zero, so a move from 0.2 to 0 keeps the animation, while 0 to
		// -0.1 picks it again.
		if (Mathf.Sign(this.previousControlValue) != Mathf.Sign(this.currentControlValue))
		{
			this.ChangeAnimation();
		}
	}

	public float GetCurrentControlValue()
	{
		return this.currentControlValue;
	}

	[UnityEngine.RPC]
	protected void SetIsActive(bool a)
	{
		if (a)
		{
			IGameUI.PrimaryNotification(LocalizedString.New(this.spawnMessage, new object[]
			{
				this.siteID.ToString()
			}), true, Bwk.ajws, Faction.UNKNOWN, "GUI/KOTH/AreaChangedLocation", null, null, TUUINotification.PriorityLevel.Low);
			return;
		}
		// Deactivation sets only an objective and shows no notification.
		Objectives.SetObjective(822083599, 1);
	}

	[UnityEngine.RPC]
	protected void SetSiteID(KOTHCapturePointComponent.SiteID a)
	{
		this.siteID = a;
	}

	[UnityEngine.RPC]
	protected void IncomingMeteor()
	{
		IGameUI.PrimaryNotification(this.incomingMeteorMessage, true, Bwk.ajws, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
	}

	public CapturePointState GetHillState()
	{
		return this.m_hillState;
	}

	public KOTHCapturePointComponent.SiteID GetSiteID()
	{
		return this.siteID;
	}

	public enum SiteID
	{
		A,
		B,
		C,
		None
	}

	[System.Serializable]
	public class CapturePointActivationRule
	{
		public GameplayFactionId favouredFaction;

		public float activationDelay;

		public float minDuration;

		public float maxDuration;

		public int areaLockedFor;
	}
}
