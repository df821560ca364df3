/*
 * Polls the consumable ability state from IGameUI every frame and redraws one consumable slot:
 * icon, key label, count label, a fill sprite and a refill line. It picks one of three looks. The
 * slot shows locked when not purchased, ready or empty when purchased and not refilling, and a
 * rising fill while refilling. Start must run first, since Update relies on the components and the
 * fill height it caches.
 */
using UnityEngine;

public class TUUIConsumableItem : MonoBehaviour {

    public GameObject fillObject;
    public GameObject fillLineObject;
    public GameObject keyObject;
    public GameObject keyBGObject;
    public GameObject iconObject;
    public GameObject iconPanelObject;
    public UILabel iconCountLabel;

    public Color activeColor;
    public Color inactiveColor;
    public Color iconActiveColor;

    public string lockIcon;
    public string consumableIcon;

    public float iconActiveSize = 0.6f;
    public float iconInactiveSize = 0.5f;

    private UISprite fillSpriteComponent;
    private TweenAlpha fillSpriteTween;
    private UILabel keyLabelObject;
    private UISprite keyBGSpriteComponent;
    private UISprite iconSpriteComponent;
    private Transform iconPanelTransform;

    /// <summary>
    /// The fill sprite's y scale at Start; it sets how far the refill line travels.
    /// </summary>
    private float height;

	// Use this for initialization
	void Start () {
        fillSpriteComponent = fillObject.GetComponent<UISprite>();
        fillSpriteTween = fillObject.GetComponent<TweenAlpha>();
        height = fillSpriteComponent.transform.localScale.y;

        keyLabelObject = keyObject.GetComponent<UILabel>();
        keyBGSpriteComponent = keyBGObject.GetComponent<UISprite>();

        iconSpriteComponent = iconObject.GetComponent<UISprite>();
        iconPanelTransform = iconPanelObject.transform;
	}
	
	// Update is called once per frame
	void Update () {

        bool purchased;
        float fillTime;
        float fillLevel;
        bool refilling;
        int  numAvailable;
        AbilityCategory consumableData;
        int keyNumber;

        IGameUI.GetConsumableState(out purchased, out fillTime, out fillLevel,
                                out refilling, out numAvailable, out consumableData, out keyNumber);

        //if not purchased
        if(!purchased)
        {
            // MakePixelPerfect only runs when the sprite actually changes, not every frame.
            if (iconSpriteComponent.spriteName != lockIcon)
            {
                iconSpriteComponent.spriteName = lockIcon;
                iconSpriteComponent.MakePixelPerfect();
            }

            keyBGSpriteComponent.color = inactiveColor;
            iconSpriteComponent.color = inactiveColor;
            // The count label is hidden while locked, though its text is still updated at the end
            // of Update.
            iconCountLabel.enabled = false;
            keyLabelObject.color = inactiveColor;

            fillSpriteComponent.fillAmount = 1f;

            fillLineObject.SetActive(false);
        }
        else {
            if (iconSpriteComponent.spriteName != consumableIcon)
            {
                iconSpriteComponent.spriteName = consumableIcon;
                iconSpriteComponent.MakePixelPerfect();
            }

            iconCountLabel.enabled = true;

            //if consumable is not refilling
            if (!refilling)
            {
                fillLineObject.SetActive(false);

                iconPanelTransform.localScale = new Vector2(iconActiveSize, iconActiveSize);

                //if not available
                if (numAvailable == 0)
                {

                    keyBGSpriteComponent.color = inactiveColor;
                    iconSpriteComponent.color = inactiveColor;
                    iconCountLabel.color = inactiveColor;
                    keyLabelObject.color = inactiveColor;
                    fillSpriteComponent.fillAmount = 1f;

                    // Checking enabled keeps the pulsing tween from being restarted every frame
                    // while it plays; the refilling branch uses the same check.
                    if(!fillSpriteTween.enabled)
                        fillSpriteTween.Play(true);

                }else
                {

                    keyBGSpriteComponent.color = activeColor;
                    iconSpriteComponent.color = iconActiveColor;
                    iconCountLabel.color = iconActiveColor;
                    keyLabelObject.color = iconActiveColor;
                    fillSpriteComponent.fillAmount = 0f;
                    // With charges available the fill is empty and the tween is rewound to its
                    // start.
                    fillSpriteTween.ResetToBeginning();                    
                }
            }
            else 
            {

                //percentage of fill
                float perc = fillLevel / fillTime;

                // perc is fillLevel over fillTime, e.g. 3 of 12 seconds gives 0.25.
                fillSpriteComponent.fillAmount = perc;

                //calculate amount of height to shift down
                float offset = height * perc - height - 2f;
                // The line sits at offset = height * perc - height - 2: with height 40 and perc
                // 0.25 that is 10 - 40 - 2 = -32, rising to -2 when full.
                fillLineObject.SetActive(true);
                fillLineObject.transform.localPosition = new Vector3(fillLineObject.transform.localPosition.x, offset);

                keyBGSpriteComponent.color = inactiveColor;
                iconSpriteComponent.color = inactiveColor;
                iconCountLabel.color = inactiveColor;
                keyLabelObject.color = inactiveColor;

               
                if (!fillSpriteTween.enabled)
                    fillSpriteTween.Play(true);

                // Refilling icons shrink to iconInactiveSize; the not-refilling branch restores
                // iconActiveSize.
                iconPanelTransform.localScale = new Vector2(iconInactiveSize, iconInactiveSize);
            }
          
        }

        iconCountLabel.text = numAvailable.ToString();	
	}
}
