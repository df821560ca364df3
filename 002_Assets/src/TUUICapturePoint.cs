/*
 * Drives one capture point's locator widget. The sprite and colours follow the point's ownership
 * state, two sets of capture bars show each side's control, and a label shows the site number.
 * Start caches UISprite and UILabel components from the assigned objects. Update reads state and
 * control value each frame from whichever capture point reference is set, so locatorHUDComponent
 * and one of those references must be assigned by other code, since Start does not set them.
 */
using UnityEngine;

public class TUUICapturePoint : MonoBehaviour
{
    public GameObject assetPanel;

    public GameObject offScreenObject;
    UISprite offScreenSprite;

    public GameObject iconObject;
    UISprite iconSprite;

    public GameObject arrowObject;
    UISprite arrowSprite;

    public GameObject siteIDObject;
    UILabel siteIDLabel;

    public GameObject[] captureBarObjectsAutobot;
    UISprite[] captureBarSpritesAutobot;

    public GameObject[] captureBarObjectsDecepticon;
    UISprite[] captureBarSpritesDecepticon;

    [HideInInspector]
    public LocatorHUDComponent locatorHUDComponent;

    [HideInInspector]
    public KOTHCapturePointComponent targetCapturePointComponent;

    [HideInInspector]
    public LogicCapturePoint targetLogicCapturePoint;

    [HideInInspector]
    public LocatorHUDComponent.LocatorDirection direction;

    void Start()
    {
        
        offScreenSprite = offScreenObject.GetComponent<UISprite>();

        iconSprite = iconObject.GetComponent<UISprite>();

        arrowSprite = arrowObject.GetComponent<UISprite>();

        siteIDLabel = siteIDObject.GetComponent<UILabel>();

        captureBarSpritesAutobot = new UISprite[captureBarObjectsAutobot.Length];

        for(int i = 0; i < captureBarObjectsAutobot.Length; i++)
        {
            captureBarSpritesAutobot[i] = captureBarObjectsAutobot[i].GetComponent<UISprite>();
        }

        captureBarSpritesDecepticon = new UISprite[captureBarObjectsDecepticon.Length];

        for (int i = 0; i < captureBarObjectsDecepticon.Length; i++)
        {
            captureBarSpritesDecepticon[i] = captureBarObjectsDecepticon[i].GetComponent<UISprite>();
        }
    }

    void Update()
    {
        LogicCapturePointState hillState = LogicCapturePointState.Inactive;

        // If both references are set, the logic capture point's state wins here, while the control
        // value below prefers the KOTHCapturePointComponent.
        if(targetCapturePointComponent)
        {
            hillState = targetCapturePointComponent.GetHillState();
        }

        if(targetLogicCapturePoint)
        {
            hillState = targetLogicCapturePoint.GetHillState();
        }

        // Set base colour

        if (hillState == LogicCapturePointState.AutobotOwned)
        {
            offScreenSprite.color = locatorHUDComponent.autobotColor;
            iconSprite.spriteName = locatorHUDComponent.autobotSprite;
            iconSprite.color = locatorHUDComponent.autobotColor;
            arrowSprite.color = locatorHUDComponent.autobotColor;
            siteIDLabel.color = locatorHUDComponent.autobotColor;
        }

        if (hillState == LogicCapturePointState.DecepticonOwned)
        {
            offScreenSprite.color = locatorHUDComponent.decepticonColor;
            iconSprite.spriteName = locatorHUDComponent.decepticonSprite;
            iconSprite.color = locatorHUDComponent.decepticonColor;
            arrowSprite.color = locatorHUDComponent.decepticonColor;
            siteIDLabel.color = locatorHUDComponent.decepticonColor;
        }

        // Inactive matches no branch, so the widget keeps the colours and sprite from the last
        // frame with another state.
        if (hillState == LogicCapturePointState.Contested || hillState == LogicCapturePointState.Neutral)
        {
            offScreenSprite.color = locatorHUDComponent.neutralColor;
            iconSprite.spriteName = locatorHUDComponent.neutralSprite;
            iconSprite.color = locatorHUDComponent.neutralColor;
            arrowSprite.color = locatorHUDComponent.neutralColor;
            siteIDLabel.color = locatorHUDComponent.neutralColor;
        }

        // Resizes the icon to its current sprite's native size, since the sprite name may have
        // just changed.
        iconSprite.MakePixelPerfect();

        // Set capture bar

        float controlValue = 0f;

        if(targetCapturePointComponent)
        {
            controlValue = targetCapturePointComponent.GetCurrentControlValue();
        }
        else if(targetLogicCapturePoint)
        {
            controlValue = targetLogicCapturePoint.GetCurrentControlValue();
        }

        // The sign picks the side: positive fills the Autobot bars, negative the Decepticon bars,
        // and the other side is emptied. Each bar gets a quarter of the magnitude, so 2 gives 0.5
        // and -4 gives 1. Zero takes the else branch and empties both sides.
        if (controlValue > 0f)
        {
            for (int i = 0; i < captureBarSpritesAutobot.Length; i++)
            {
                captureBarSpritesAutobot[i].fillAmount = controlValue * 0.25f;
            }

            for (int i = 0; i < captureBarSpritesDecepticon.Length; i++)
            {
                captureBarSpritesDecepticon[i].fillAmount = 0;
            }
        }
        else
        {
            for (int i = 0; i < captureBarSpritesAutobot.Length; i++)
            {
                captureBarSpritesAutobot[i].fillAmount = 0f;
            }

            for (int i = 0; i < captureBarSpritesDecepticon.Length; i++)
            {
                captureBarSpritesDecepticon[i].fillAmount = -controlValue * 0.25f;
            }
        }

        // Only the KOTHCapturePointComponent supplies a site ID, and the label is written only
        // when its text differs.
        if(targetCapturePointComponent != null)
        {
            if(siteIDLabel.text != targetCapturePointComponent.GetSiteID().ToString())
            {
                siteIDLabel.text = targetCapturePointComponent.GetSiteID().ToString();
            }
        }
    }
}
