/*
 * Shows one capture point's label and keeps its icon sprite matching captureState. Start caches
 * the sprite and label components and writes point into the label once, so later changes to point
 * are not displayed; Update then polls captureState every frame and swaps in the sprite name
 * configured for that state.
 */
using UnityEngine;
public class KOTHCapturePoint : MonoBehaviour
{
    public enum captureStateList
    {
        neutral,
        contested,
        autobot,
        decepticon
    }
    public GameObject iconObject;
    public GameObject pointObject;
    public captureStateList captureState;
    public UIAtlas gameModesAtlas;
    public string neutralIcon;
    public string contestedIcon;
    public string autobotIcon;
    public string decepticonIcon;

    public string point;
    private UISprite iconSprite;
    private UILabel pointLabel;




    void Start()
    {
        iconSprite = iconObject.GetComponent<UISprite>();
        pointLabel = pointObject.GetComponent<UILabel>();

        pointLabel.text = point;
    }

    void Update()
    {


        // Each branch writes spriteName only when it differs, so a steady state causes no repeated
        // sprite assignment.
        if (captureState == captureStateList.neutral) {
            if (iconSprite.spriteName != neutralIcon) {
                iconSprite.spriteName = neutralIcon;
            }
        }
        if (captureState == captureStateList.contested) {
            if (iconSprite.spriteName != contestedIcon) {
                iconSprite.spriteName = contestedIcon;
            }
        }

        if (captureState == captureStateList.autobot) {
            if (iconSprite.spriteName != autobotIcon) {
                iconSprite.spriteName = autobotIcon;
            }
        }

        if (captureState == captureStateList.decepticon) {
            if (iconSprite.spriteName != decepticonIcon) {
                iconSprite.spriteName = decepticonIcon;
            }
        }
      }
} // End of Script
