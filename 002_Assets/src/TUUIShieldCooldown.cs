/*
 * Draws the shield ability button by polling IGameUI every frame. While the shield is on, the
 * button is greyed, full, pulsing and shrunk to iconInactiveSize. While the shield is off but
 * usable, the fill shows the shield factor with a marker line at the fill edge. At a factor of 0
 * the button switches to its active colours and iconActiveSize. While the shield is off and
 * unusable, the button is greyed and pulsing but keeps its current size.
 */
using UnityEngine;

public class TUUIShieldCooldown : MonoBehaviour
{
    public GameObject fillObject;
    public GameObject fillLineObject;
    public GameObject keyObject;
    public GameObject keyBGObject;
    public GameObject iconObject;
    public GameObject iconPanelObject;
    public Color activeColor;
    public Color inactiveColor;
    public Color iconActiveColor;

    public float iconActiveSize = 0.6f;
    public float iconInactiveSize = 0.5f;

    private UISprite fillSpriteComponent;
    private TweenAlpha fillSpriteTween;
    private UILabel keyLabelObject;
    private UISprite keyBGSpriteComponent;
    private UISprite iconSpriteComponent;
    private Transform iconPanelTransform;

    /// <summary>
    /// The fill sprite's height, taken from its local y scale in Start and used to place the marker
    /// line.
    /// </summary>
    private float height;

    private void Start()
    {
        fillSpriteComponent = fillObject.GetComponent<UISprite>();
        fillSpriteTween = fillObject.GetComponent<TweenAlpha>();
        height = fillSpriteComponent.transform.localScale.y;
        keyLabelObject = keyObject.GetComponent<UILabel>();
        keyBGSpriteComponent = keyBGObject.GetComponent<UISprite>();
        iconSpriteComponent = iconObject.GetComponent<UISprite>();
        iconPanelTransform = iconPanelObject.transform;
    }

    private void Update()
    {
        bool state = IGameUI.GetShieldState();
        bool useability = IGameUI.GetShieldUseability();

        if (!state)
        {
            if (useability)
            {
                float fill = IGameUI.GetShieldFactor();
                fillSpriteComponent.fillAmount = fill;

                // Places the marker line from the fill factor. For example, height 40 and fill
                // 0.25 give 10 - 40 - 2 = -32.
                float y = height * fill - height - 2;

                if (fill > 0)
                {
                    fillLineObject.SetActive(true);
                    fillLineObject.transform.localPosition = new Vector3(fillLineObject.transform.localPosition.x, y);
                }
                else
                {
                    fillLineObject.SetActive(false);
                    iconPanelTransform.localScale = new Vector2(iconActiveSize, iconActiveSize);
                    keyBGSpriteComponent.color = activeColor;
                    iconSpriteComponent.color = iconActiveColor;
                    keyLabelObject.color = iconActiveColor;
                    fillSpriteTween.ResetToBeginning();
                }
            }
            else
            {
                keyBGSpriteComponent.color = inactiveColor;
                iconSpriteComponent.color = inactiveColor;
                keyLabelObject.color = inactiveColor;
                fillSpriteComponent.fillAmount = 1;

                // The tween is started only when it is not already running, so it is not restarted
                // every frame.
                if (!fillSpriteTween.enabled)
                {
                    fillSpriteTween.Play(true);
                }

                fillLineObject.SetActive(false);
            }
        }
        else
        {
            keyBGSpriteComponent.color = inactiveColor;
            iconSpriteComponent.color = inactiveColor;
            keyLabelObject.color = inactiveColor;
            fillSpriteComponent.fillAmount = 1;
            fillLineObject.SetActive(false);

            if (!fillSpriteTween.enabled)
            {
                fillSpriteTween.Play(true);
            }

            iconPanelTransform.localScale = new Vector2(iconInactiveSize, iconInactiveSize);
        }
    }
}
