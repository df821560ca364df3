using UnityEngine;

/// <summary>
/// One buff row in the detailed panel: title with category, a description under it, and a measured
/// height.
/// </summary>
public class TUUIBuffDetailInstance : MonoBehaviour {
    public UISprite spriteIcon;
    public UISprite spriteFill;
    public UILabel labelTitle;
    public UILabel labelDescription;
    public TweenAlpha tweenComponent;

    float height;

	public void SetTitle(string aTitle, string categoryTitle)
    {
        // Height starts as the title height. Call SetTitle before SetDescription, because the
        // description is placed below it.
        labelTitle.text = aTitle.ToUpper() + " [" + categoryTitle + "]";
        height = labelTitle.height;
    }

    public void SetDescription(string aDescription)
    {
        // The description is indented 20 units and placed under the title. The height then becomes
        // the title height plus the description height plus 10.
        labelDescription.transform.localPosition = new Vector2(20.0f, -height);
        labelDescription.text = aDescription;
        height += labelDescription.height + 10;
    }

    public void SetIcon(string aIcon, Color aIconColor)
    {
        spriteIcon.spriteName = aIcon;
        spriteIcon.color = aIconColor;        
        spriteIcon.MakePixelPerfect();
    }

    public float GetHeight()
    {
        return height;
    }

    /// <summary>
    /// The fill sprite is forced to empty every frame, so this row never shows a timer.
    /// </summary>
    void Update()
    {
        spriteFill.fillAmount = 0.0f;
    }
}
