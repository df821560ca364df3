/*
 * Drives one capture-point marker on the HUD each frame. It reads the point's state, site letter
 * and control value from the KOTHCapturePointComponent next to the locator. From these it decides
 * which indicator is visible, which letter icon is shown, what colour the arrow and icon take, and
 * how full the ally and enemy capture bars are. The component reference and the local player's
 * faction are cached once in Start. LateUpdate then runs the inherited positioning setters before
 * the capture-specific ones. Colours and bar sides are chosen relative to the local faction, so
 * the same point looks ally-coloured to one team and enemy-coloured to the other.
 */
using UnityEngine;
using Logging;
#pragma warning disable 168

public class TUUIKOTHCapturePoint : TUUILocatorHUDInstance
{
    /// <summary>
    /// Used when no faction owns the point, when it is contested, or when the local player belongs
    /// to neither faction.
    /// </summary>
    public Color neutralColor;
    public Color allyColor;
    public Color enemyColor;

    /// <summary>
    /// Every sprite in an array gets the same fill amount; SetControlValue decides which array
    /// fills for a given sign of the control value.
    /// </summary>
    public UISprite[] captureBarSpritesAlly;
    public UISprite[] captureBarSpritesEnemy;

    private KOTHCapturePointComponent kothCapturePointComponent;
    /// <summary>
    /// Read once in Start, so a faction change later on is not picked up by this component.
    /// </summary>
    private Faction localPlayerFaction;

    private void Start()
    {
        kothCapturePointComponent = locatorHUDComponent.GetComponent<KOTHCapturePointComponent>();
        localPlayerFaction = IGameUI.GetFactionClient();
    }

    public override void LateUpdate()
    {
        LocatorHUDComponent.LocatorDirection direction = locatorHUDComponent.GetDirection();

        // The distance is refreshed before the setters run, so any of them that reads
        // currentDistance sees this frame's value.
        currentDistance = GetDistanceToLocator();

        SetScreenIndicator(direction);
        SetOffsets(direction);
        SetScale(direction);
        SetRotation(direction);
        SetDistanceText();
        SetSiteID();
        SetColor();

        // The ally and enemy arrays land in the parameters named autobotSprites and
        // decepticonSprites; the branch on local faction inside SetControlValue swaps which sign
        // feeds the ally array.
        SetControlValue(kothCapturePointComponent.GetCurrentControlValue(), captureBarSpritesAlly, captureBarSpritesEnemy);
    }

    public void SetScreenIndicator(LocatorHUDComponent.LocatorDirection direction)
    {
        // An Inactive point hides both indicators whatever the direction; otherwise exactly one of
        // the two is shown, chosen by whether the locator is on screen.
        CapturePointState objectState = kothCapturePointComponent.GetHillState();

        if (objectState == CapturePointState.Inactive)
        {
            offScreenPanelObject.SetActive(false);
            onScreenObject.SetActive(false);
        }
        else
        {
            if (direction == LocatorHUDComponent.LocatorDirection.On_Screen)
            {
                offScreenPanelObject.SetActive(false);
                onScreenObject.SetActive(true);
            }
            else
            {
                offScreenPanelObject.SetActive(true);
                onScreenObject.SetActive(false);
            }
        }
    }

    private void SetSiteID()
    {
        KOTHCapturePointComponent.SiteID siteID = kothCapturePointComponent.GetSiteID();

        // Sprites are renamed and resized to native size every frame; a site ID other than A, B or
        // C leaves both icons as they were.
        switch (siteID)
        {
            case KOTHCapturePointComponent.SiteID.A:
                iconSprite.spriteName = ("Icon_Capture_A");
                iconSprite.MakePixelPerfect();

                offScreenIcon.spriteName = ("Icon_Capture_A");
                offScreenIcon.MakePixelPerfect();
                break;

            case KOTHCapturePointComponent.SiteID.B:
                iconSprite.spriteName = ("Icon_Capture_B");
                iconSprite.MakePixelPerfect();

                offScreenIcon.spriteName = ("Icon_Capture_B");
                offScreenIcon.MakePixelPerfect();
                break;

            case KOTHCapturePointComponent.SiteID.C:
                iconSprite.spriteName = ("Icon_Capture_C");
                iconSprite.MakePixelPerfect();

                offScreenIcon.spriteName = ("Icon_Capture_C");
                offScreenIcon.MakePixelPerfect();
                break;
        }
    }

    private void SetColor()
    {
        // Both faction colours start neutral, so a local player in neither faction sees every
        // owned point in neutralColor.
        Color decepticonColor = neutralColor;
        Color autobotColor = neutralColor;

        // Example: for an Autobot player an AutobotOwned point is drawn in allyColor and a
        // DecepticonOwned one in enemyColor; for a Decepticon player the two are reversed.
        if (localPlayerFaction == Faction.AUTOBOT)
        {
            decepticonColor = enemyColor;
            autobotColor = allyColor;
        }
        else if (localPlayerFaction == Faction.DECEPTICON)
        {
            decepticonColor = allyColor;
            autobotColor = enemyColor;
        }

        CapturePointState objectState = kothCapturePointComponent.GetHillState();

        // States not listed here, such as Inactive, leave all four sprites at their last colour.
        switch (objectState)
        {
            case CapturePointState.AutobotOwned:
                //Screen Indicator
                offScreenArrow.color = autobotColor;
                offScreenIcon.color = autobotColor;

                //Locator HUD
                arrowSprite.color = autobotColor;
                iconSprite.color = autobotColor;
                break;

            case CapturePointState.DecepticonOwned:

                //Screen Indicator
                offScreenArrow.color = decepticonColor;
                offScreenIcon.color = decepticonColor;

                //Locator HUD
                arrowSprite.color = decepticonColor;
                iconSprite.color = decepticonColor;
                break;

            case CapturePointState.Neutral:
            case CapturePointState.Contested:
                //Screen Indicator
                offScreenArrow.color = neutralColor;
                offScreenIcon.color = neutralColor;

                //Locator HUD
                arrowSprite.color = neutralColor;
                iconSprite.color = neutralColor;
                break;
        }
    }

    /// <summary>
    /// A positive value fills one array and zeroes the other; zero or a negative value does the
    /// opposite, using the magnitude. The fill is a quarter of the magnitude, so 2 gives 0.5 and 4
    /// gives a full bar. Zero takes the second branch and empties both arrays.
    /// </summary>
    private void SetControlValue(float value, UISprite[] autobotSprites, UISprite[] decepticonSprites)
    {
        if (localPlayerFaction == Faction.AUTOBOT)
        {
            if (value > 0)
            {
                for (int i = 0; i < autobotSprites.Length; i++)
                {
                    autobotSprites[i].fillAmount = value * 0.25f;
                }

                for (int i = 0; i < decepticonSprites.Length; i++)
                {
                    decepticonSprites[i].fillAmount = 0;
                }
            }
            else
            {
                for (int i = 0; i < autobotSprites.Length; i++)
                {
                    autobotSprites[i].fillAmount = 0;
                }

                for (int i = 0; i < decepticonSprites.Length; i++)
                {
                    decepticonSprites[i].fillAmount = -value * 0.25f;
                }
            }
        }
        else
        {
            // Reached for every faction other than AUTOBOT, including one with no team, so here a
            // positive value fills the second array.
            if (value > 0)
            {
                for (int i = 0; i < decepticonSprites.Length; i++)
                {
                    decepticonSprites[i].fillAmount = value * 0.25f;
                }

                for (int i = 0; i < autobotSprites.Length; i++)
                {
                    autobotSprites[i].fillAmount = 0;
                }
            }
            else
            {
                for (int i = 0; i < decepticonSprites.Length; i++)
                {
                    decepticonSprites[i].fillAmount = 0;
                }

                for (int i = 0; i < autobotSprites.Length; i++)
                {
                    autobotSprites[i].fillAmount = -value * 0.25f;
                }
            }
        }

    }
}
