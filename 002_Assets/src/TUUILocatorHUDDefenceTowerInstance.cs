/*
 * Binds a defence tower's locator HUD to its entry in the defence map status. Initialise finds the
 * BlueprintTrigger next to the locator, looks up its lane and index among the top, centre and
 * bottom lane lists, and passes them with the locator to the child TUUIDefenceTower. Each frame,
 * Update shows the off-screen arrow when the tower is off screen and the tower's asset panel when
 * it is on screen. While the locator is unknown, Update keeps calling Initialise instead of
 * updating.
 */
using UnityEngine;

public class TUUILocatorHUDDefenceTowerInstance : MonoBehaviour
{
    private TUUILocatorHUDInstance locatorHUDInstanceComponent;
    private LocatorHUDComponent locatorHUDComponent;

    private BlueprintTrigger bluePrintTriggerComponent;
    private int defenceLane;
    private int defenceDataSlot;

    private TUUIDefenceTower defenceTowerComponent;
    private UISprite offScreenHUDSprite;
    private GameObject assetPanelObject;
    public GameObject healthbarObject;

    /// <summary>
    /// Lanes are numbered 1 for top, 2 for centre and 3 for bottom, and the slot is the index
    /// within that lane; the third entry of the centre lane gives lane 2, slot 2. Lanes are
    /// searched in that order and the first match wins; with no match both fields keep their
    /// earlier values.
    /// </summary>
    void GetLaneAndSlot()
    {
        GameModeDefenceStatus mapStatus = IGameUI.GetDefenceMapStatus();
        int currIndex = 0;

        foreach (GameModeObjectStatus blueprintStatus in mapStatus.m_topLaneStatuses)
        {
            if (blueprintStatus.GetBlueprint() == bluePrintTriggerComponent)
            {
                defenceLane = 1;
                defenceDataSlot = currIndex;
                return;
            }
            currIndex++;
        }

        currIndex = 0;

        foreach (GameModeObjectStatus blueprintStatus in mapStatus.m_centreLaneStatuses)
        {
            if (blueprintStatus.GetBlueprint() == bluePrintTriggerComponent)
            {
                defenceLane = 2;
                defenceDataSlot = currIndex;
                return;
            }
            currIndex++;
        }

        currIndex = 0;

        foreach (GameModeObjectStatus blueprintStatus in mapStatus.m_bottomLaneStatuses)
        {
            if (blueprintStatus.GetBlueprint() == bluePrintTriggerComponent)
            {
                defenceLane = 3;
                defenceDataSlot = currIndex;
                return;
            }
            currIndex++;
        }
    }

    private void Initialise()
    {
        locatorHUDInstanceComponent = GetComponent<TUUILocatorHUDInstance>();
        locatorHUDComponent = locatorHUDInstanceComponent.GetLocatorHUDComponent();

        if (!locatorHUDComponent)
        {
            // Leaves every later field unset; Update sees the missing locator and calls Initialise
            // again.
            Logging.Logger.Error(UILog.HUD, "No locatorHUDComponent set");
            return;
        }

        bluePrintTriggerComponent = locatorHUDComponent.gameObject.GetComponent<BlueprintTrigger>();
        GetLaneAndSlot();

        // The true argument includes inactive children, so the tower is found even while it is
        // hidden.
        defenceTowerComponent = this.GetComponentInChildren<TUUIDefenceTower>(true);
        defenceTowerComponent.lane = defenceLane;
        defenceTowerComponent.slot = defenceDataSlot;
        defenceTowerComponent.locatorHUDComponent = locatorHUDComponent;

        offScreenHUDSprite = locatorHUDInstanceComponent.offScreenArrow;
        assetPanelObject = defenceTowerComponent.assetPanel;
    }

    private void Start()
    {
        Initialise();
    }

    private void UpdateOffScreenElement(LocatorHUDComponent.LocatorDirection direciton)
    {
        if (!offScreenHUDSprite)
        {
            Logging.Logger.Error(UILog.HUD, "No offScreenHudSprite set");
            return;
        }

        if (direciton == LocatorHUDComponent.LocatorDirection.On_Screen)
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

    private void UpdateOnScreenElement(LocatorHUDComponent.LocatorDirection direciton)
    {
        if (direciton != LocatorHUDComponent.LocatorDirection.On_Screen)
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
        // Until a locator is available, every frame retries Initialise and skips the display
        // update.
        if (!locatorHUDComponent)
        {
            Initialise();
            return;
        }

        LocatorHUDComponent.LocatorDirection direciton = locatorHUDComponent.GetDirection();

        UpdateOffScreenElement(direciton);
        UpdateOnScreenElement(direciton);
    }
}
