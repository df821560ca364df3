/*
 * Switches a capture point's locator HUD on and off by the point's state. It reads the hill state
 * from a KOTHCapturePointComponent, or else a LogicCapturePoint, on the locator's object. While
 * the point is Inactive it disables the sibling TUUILocatorHUDInstance; otherwise it shows either
 * the off-screen arrow or the on-screen asset panel, depending on direction. Start hands the same
 * components to a child TUUICapturePoint and takes that child's asset panel, which is the panel
 * UpdateOnScreenElement toggles.
 */
using UnityEngine;

public class TUUILocatorHUDCapturePointInstance : MonoBehaviour
{
    private TUUILocatorHUDInstance locatorHUDInstanceComponent;
    private LocatorHUDComponent locatorHUDComponent;

    private KOTHCapturePointComponent kothCapturePointComponent;
    private LogicCapturePoint logicCapturePoint;
    private UISprite offScreenHUDSprite;

    private TUUICapturePoint capturePointComponent;
    /// <summary>
    /// Public so it can be set in the inspector; Start replaces it only when a child
    /// TUUICapturePoint exists.
    /// </summary>
    public GameObject assetPanelObject;

    public KOTHCapturePointComponent GetKOTHCapturePointComponent()
    {
        return kothCapturePointComponent;
    }

    public LogicCapturePoint GetLogicCapturePoint()
    {
        return logicCapturePoint;
    }

    private void Start()
    {
        locatorHUDInstanceComponent = GetComponent<TUUILocatorHUDInstance>();
        locatorHUDComponent = locatorHUDInstanceComponent.GetLocatorHUDComponent();
        // Either component may be missing; Update reads the hill state from the first one present.
        kothCapturePointComponent = locatorHUDComponent.gameObject.GetComponent<KOTHCapturePointComponent>();
        logicCapturePoint = locatorHUDComponent.gameObject.GetComponent<LogicCapturePoint>();

        capturePointComponent = GetComponentInChildren<TUUICapturePoint>();
        if (capturePointComponent)
        {
            capturePointComponent.targetCapturePointComponent = kothCapturePointComponent;
            capturePointComponent.targetLogicCapturePoint = logicCapturePoint;
            capturePointComponent.locatorHUDComponent = locatorHUDComponent;

            assetPanelObject = capturePointComponent.assetPanel;
        }

        offScreenHUDSprite = locatorHUDInstanceComponent.offScreenArrow;
    }

    /// <summary>
    /// The arrow is enabled only for an active point that is off screen; each write is guarded so
    /// it happens only on a change.
    /// </summary>
    private void UpdateOffScreenElement(CapturePointState hillState, LocatorHUDComponent.LocatorDirection direciton)
    {
        if (hillState == CapturePointState.Inactive)
        {
            if (offScreenHUDSprite.enabled)
            {
                offScreenHUDSprite.enabled = false;
            }
        }
        else if (direciton == LocatorHUDComponent.LocatorDirection.On_Screen)
        {
            if (offScreenHUDSprite.enabled)
            {
                offScreenHUDSprite.enabled = false;
            }
        }
        else if (!offScreenHUDSprite.enabled)
        {
            offScreenHUDSprite.enabled = true;
        }
    }

    /// <summary>
    /// Mirror of UpdateOffScreenElement: the panel is active only for an active point on screen, so
    /// at most one of the two shows.
    /// </summary>
    private void UpdateOnScreenElement(CapturePointState hillState, LocatorHUDComponent.LocatorDirection direciton)
    {
        if (hillState == CapturePointState.Inactive)
        {
            if (assetPanelObject.activeSelf)
            {
                assetPanelObject.SetActive(false);
            }
        }
        else if (direciton != LocatorHUDComponent.LocatorDirection.On_Screen)
        {
            if (assetPanelObject.activeSelf)
            {
                assetPanelObject.SetActive(false);
            }
        }
        else if (!assetPanelObject.activeSelf)
        {
            assetPanelObject.SetActive(true);
        }
    }

    private void Update()
    {
        // With neither capture component present the point counts as Inactive, which hides
        // everything.
        CapturePointState hillState = CapturePointState.Inactive;

        if (kothCapturePointComponent)
        {
            hillState = kothCapturePointComponent.GetHillState();
        }
        else if (logicCapturePoint)
        {
            hillState = logicCapturePoint.GetHillState();
        }

        // Disabling the locator instance stops its per-frame updates, while this component keeps
        // running and can enable it again when the point becomes active.
        if (hillState == CapturePointState.Inactive)
        {
            if (locatorHUDInstanceComponent.enabled)
            {
                locatorHUDInstanceComponent.enabled = false;
            }
        }
        else if (!locatorHUDInstanceComponent.enabled)
        {
            locatorHUDInstanceComponent.enabled = true;
        }

        LocatorHUDComponent.LocatorDirection direciton = locatorHUDComponent.GetDirection();

        UpdateOffScreenElement(hillState, direciton);
        UpdateOnScreenElement(hillState, direciton);
    }
}
