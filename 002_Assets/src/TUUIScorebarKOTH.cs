/*
 * Drives the king-of-the-hill scorebar. Start caches the three site widgets, subscribes to capture
 * point active and inactive events, and fills the target labels in an order that depends on the
 * local faction. It also links any capture point that is already not Inactive among objects tagged
 * "ProxyHUDEntity". Active events link the event's capture point to the site widget with the same
 * SiteID (A, B or C), and inactive events clear that link. Each widget then reads its own link
 * every frame. Update rewrites both score labels every frame from IGameUI.
 */
using Assets.Scripts.Game.Events.Objective;
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarKOTH : MonoBehaviour
{
	public GameObject capturePoint_A;
	private TUUIScorebarKOTHCapturePoint capturePointComponent_A;

	public GameObject capturePoint_B;
	private TUUIScorebarKOTHCapturePoint capturePointComponent_B;

	public GameObject capturePoint_C;
	private TUUIScorebarKOTHCapturePoint capturePointComponent_C;

	public UILabel leftTargetLabel;
	public UILabel rightTargetLabel;

	[HideInInspector]
	public UILabel autobotScoreLabelComponent;
	[HideInInspector]
	public UILabel decepticonScoreLabelComponent;

	/// <summary>
	/// Event form of the handler; it unwraps the capture point so the startup scan in Start can
	/// reuse the same linking logic.
	/// </summary>
	private void SetCapturePointActive(UIKOTHCapturePointActiveEvent gameAlert)
	{
		SetCapturePointActive(gameAlert.capturePoint);
	}

	/// <summary>
	/// Picks the widget whose letter matches the point's SiteID and stores the point there,
	/// replacing any earlier link for that site. A SiteID other than A, B or C leaves all three
	/// widgets unchanged.
	/// </summary>
	private void SetCapturePointActive(KOTHCapturePointComponent capturePoint)
	{
		if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.A)
		{
			capturePointComponent_A.linkedCapturePoint = capturePoint;
		}
		else if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.B)
		{
			capturePointComponent_B.linkedCapturePoint = capturePoint;
		}
		else if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.C)
		{
			capturePointComponent_C.linkedCapturePoint = capturePoint;
		}
	}

	/// <summary>
	/// Clears only the widget for the event's site. On its next Update that widget treats the null
	/// link as neutral.
	/// </summary>
	private void SetCapturePointInactive(UIKOTHCapturePointInactiveEvent gameAlert)
	{
		KOTHCapturePointComponent capturePoint = gameAlert.capturePoint;

		if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.A)
		{
			capturePointComponent_A.linkedCapturePoint = null;
		}
		else if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.B)
		{
			capturePointComponent_B.linkedCapturePoint = null;
		}
		else if (capturePoint.GetSiteID() == KOTHCapturePointComponent.SiteID.C)
		{
			capturePointComponent_C.linkedCapturePoint = null;
		}
	}

	// Use this for initialization
	private void Start()
	{
		// Must run before the scan below and before any event arrives, since both paths write into
		// these components.
		capturePointComponent_A = capturePoint_A.GetComponent<TUUIScorebarKOTHCapturePoint>();
		capturePointComponent_B = capturePoint_B.GetComponent<TUUIScorebarKOTHCapturePoint>();
		capturePointComponent_C = capturePoint_C.GetComponent<TUUIScorebarKOTHCapturePoint>();

		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIKOTHCapturePointActiveEvent>(SetCapturePointActive));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIKOTHCapturePointInactiveEvent>(SetCapturePointInactive));

		// The left label holds the local player's own team target and the right label the other
		// team's. Any faction other than Autobot gets the Decepticon target on the left.
		Faction localPlayerFaction = IGameUI.GetFactionClient();

		if (localPlayerFaction == Faction.AUTOBOT)
		{
			leftTargetLabel.text = string.Format("/{0}", IGameUI.GetAutobotScoreTarget());
			rightTargetLabel.text = string.Format("/{0}", IGameUI.GetDecepticonScoreTarget());
		}
		else
		{
			leftTargetLabel.text = string.Format("/{0}", IGameUI.GetDecepticonScoreTarget());
			rightTargetLabel.text = string.Format("/{0}", IGameUI.GetAutobotScoreTarget());
		}

		// Catches points that went active before this component started, when no listener existed
		// yet. The component check skips tagged objects that carry no capture point.
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("ProxyHUDEntity");
		foreach (GameObject waypoint in waypoints)
		{
			KOTHCapturePointComponent capturePointComponent = waypoint.GetComponent<KOTHCapturePointComponent>();
			if (capturePointComponent && capturePointComponent.GetHillState() != CapturePointState.Inactive)
			{
				SetCapturePointActive(capturePointComponent);
			}
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// Polled every frame rather than driven by events, so the labels show whatever IGameUI
		// reports at that moment.
		autobotScoreLabelComponent.text = IGameUI.GetAutobotScore().ToString();
		decepticonScoreLabelComponent.text = IGameUI.GetDecepticonScore().ToString();
	}
}
