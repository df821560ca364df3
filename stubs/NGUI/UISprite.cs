// Stand-in for the NGUI toolkit: UISprite, a widget showing one sprite of an atlas. The atlas,
// sprite name and fill amount are kept; pixel-perfect sizing uses the atlas' sprite rectangle.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName;
    [SerializeField] private float mFillAmount = 1f;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas == value) return;
            mAtlas = value;
            MarkAsChanged();
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            if (mSpriteName == value) return;
            mSpriteName = value;
            MarkAsChanged();
        }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mFillAmount == val) return;
            mFillAmount = val;
            mChanged = true;
        }
    }

    /// <summary>The sprite's data in the atlas, or null.</summary>
    private UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
    }

    /// <summary>The sprite's borders: left, bottom, right, top.</summary>
    public Vector4 border
    {
        get
        {
            UISpriteData sd = GetAtlasSprite();
            if (sd == null) return Vector4.zero;
            return new Vector4(sd.borderLeft, sd.borderBottom, sd.borderRight, sd.borderTop);
        }
    }

    public override Material material
    {
        get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
        set { }
    }

    public override Texture mainTexture
    {
        get { return mAtlas != null ? mAtlas.texture : null; }
        set { }
    }

    /// <summary>Sizes the widget to the sprite's own size.</summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        if (sd != null && sd.width > 0 && sd.height > 0)
        {
            width = sd.width;
            height = sd.height;
        }
        base.MakePixelPerfect();
    }
}
