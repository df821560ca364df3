using UnityEngine;

/// <summary>
/// Sets a label's text, a parent input's default text, or a sprite name from the text identifier
/// whenever it is enabled, started or relocalized.
/// </summary>
public class TUUILocalize : MonoBehaviour
{
    [HideInInspector]
    public TextID m_textID;

    void OnLocalize() { Localize(); }
    void Start() { Localize(); }
    void OnEnable() { Localize(); }

    //! Forces a refresh of the label.
    public void Localize()
    {
        UIWidget uiWidget = GetComponent<UIWidget>();
        UILabel lbl = uiWidget as UILabel;
        UISprite sprite = uiWidget as UISprite;

        string result = TextManager.Text(m_textID);

        if (lbl != null)
        {
            // Check to see if there is a UIInput that needs its default text changed
            UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
            // A label that belongs to an input holds the placeholder, so only the default text
            // changes; the typed value is left alone.
            if (input != null && input.label == lbl)
            {
                input.defaultText = result;
            }
            else
            {
                lbl.text = result;
            }
        }
        else if (sprite != null)
        {
            // For sprites the localized string is used as the sprite name.
            sprite.spriteName = result;
            sprite.MakePixelPerfect();
        }
    }
}
