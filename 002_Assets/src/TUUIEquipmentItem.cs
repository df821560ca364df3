/*
 * Drives one equipment slot's HUD item, chosen by index. Start caches the sprites, label, fill
 * tween and fill height, then InitIcon sets the equipment icon or the lock icon. Each frame Update
 * asks IGameUI for the slot's state. In the uncharged branch it shows a large icon: active items
 * are greyed with a full fill and fade, and others take their category colour with an empty fill.
 * In the charged branch the fill follows cur / max with a moving fill line, and the icon is greyed
 * and smaller.
 */
using UnityEngine;

public class TUUIEquipmentItem : MonoBehaviour
{
    public int index = -1;

    public GameObject fillObject;
    public GameObject fillLineObject;
    public GameObject keyObject;
    public GameObject keyBGObject;
    public GameObject iconObject;
    
    public GameObject iconPanelObject;
    
    public float iconActiveSize = 0.6f;
    public float iconInactiveSize = 0.5f;

    public Color offensiveActiveColor;
    public Color defensiveActiveColor;
    public Color utilityActiveColor;
    public Color defaultActiveColor;
    public Color inactiveColor;
    public Color iconActiveColor;

    public string lockIcon;
    
    private UISprite fillSpriteComponent;
    private TweenAlpha fillSpriteTween;
    private UILabel keyLabelObject;
    private UISprite keyBGSpriteComponent;
    private UISprite iconSpriteComponent;
    
    private Transform iconPanelTransform;

    private float height;

    private void Start()
    {
        fillSpriteComponent = fillObject.GetComponent<UISprite>();
        fillSpriteTween = fillObject.GetComponent<TweenAlpha>();
        // Full fill height, taken from the sprite's local Y scale, used to place the fill line.
        height = fillSpriteComponent.transform.localScale.y;
        
        keyLabelObject = keyObject.GetComponent<UILabel>();
        keyBGSpriteComponent = keyBGObject.GetComponent<UISprite>();
        iconSpriteComponent = iconObject.GetComponent<UISprite>();
        iconPanelTransform = iconPanelObject.transform;

        // InitIcon uses the components cached above, so it runs last. Being public, it can be
        // called again after Start.
        InitIcon();
    }

    private Color GetCategoryColor(AbilityCategory category)
    {
        // Assign the color based on the category

        if (category == AbilityCategory.Defensive)
        {
            return defensiveActiveColor;
        }
        else if (category == AbilityCategory.Offensive)
        {
            return offensiveActiveColor;
        }
        else if (category == AbilityCategory.Utility)
        {
            return utilityActiveColor;
        }

        // Categories other than the three listed fall back to the default colour.
        return defaultActiveColor;
    }

    private void Update()
    {
        // With no equipment at the index, Update leaves the look that InitIcon set.
        if(IGameUI.HasEquipment(index))
        {
            float max, cur;
            bool isCharged;
            bool isActive;
            AbilityCategory category;

            IGameUI.GetEquipmentState(index, out max, out cur, out isCharged, out isActive, out category);

            // Item not charged
            if (isCharged == false)
            {
                fillLineObject.SetActive(false);
                iconPanelTransform.localScale = new Vector2(iconActiveSize, iconActiveSize);

                // While active, the tween's enabled flag stays true as it runs, so the fade starts
                // once instead of restarting every frame.
                if (isActive)
                {
                    keyBGSpriteComponent.color = inactiveColor;
                    iconSpriteComponent.color = inactiveColor;
                    keyLabelObject.color = inactiveColor;
                    fillSpriteComponent.fillAmount = 1f;

                    if (!fillSpriteTween.enabled)
                    {
                        fillSpriteTween.Play(true);
                    }
                }
                else
                {
                    // Ready look: key background in the category colour, bright icon and label,
                    // and an empty fill with the fade reset.
                    keyBGSpriteComponent.color = GetCategoryColor(category);
                    iconSpriteComponent.color = iconActiveColor;
                    keyLabelObject.color = iconActiveColor;
                    fillSpriteComponent.fillAmount = 0f;
                    fillSpriteTween.ResetToBeginning();
                }
            }
            else // Item charged
            {
                float percentLeft = cur / max;
                fillSpriteComponent.fillAmount = percentLeft;
                // For example, height 40 and fraction 0.25 give 10 - 40 - 2 = -32. A full fill
                // puts the line at -2 and an empty one at -42.
                float fillLinePos = height * percentLeft - height - 2f;

                fillLineObject.SetActive(true);
                fillLineObject.transform.localPosition = new Vector3(fillLineObject.transform.localPosition.x, fillLinePos);
                keyBGSpriteComponent.color = inactiveColor;
                iconSpriteComponent.color = inactiveColor;
                keyLabelObject.color = inactiveColor;

                if (!fillSpriteTween.enabled)
                {
                    fillSpriteTween.Play(true);
                }

                // The charged state shrinks the icon to the inactive size.
                iconPanelTransform.localScale = new Vector2(iconInactiveSize, iconInactiveSize);
            }
        }
    }

    public void InitIcon()
    {
        // Make sure the icon name is set, index is valid and the icon object can be found.
        if (IGameUI.HasEquipment(index) && iconObject)
        {
            string iconFilename = IGameUI.GetEquipmentIcon(index);
            
            if (iconFilename != string.Empty)
            {
                iconSpriteComponent.spriteName = iconFilename;
                iconSpriteComponent.MakePixelPerfect();
                return;
            }
        }

        // We couldn't set the icon so use the lock icon instead.
        iconSpriteComponent.spriteName = lockIcon;
        iconSpriteComponent.MakePixelPerfect();
        keyBGSpriteComponent.color = inactiveColor;
        iconSpriteComponent.color = inactiveColor;
        keyLabelObject.color = inactiveColor;
        fillSpriteComponent.fillAmount = 1f;
        fillLineObject.SetActive(false);
    }
}
