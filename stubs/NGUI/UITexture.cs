// Stand-in for the NGUI toolkit: UITexture, a widget showing a whole texture (with an optional
// material). The texture and material are kept; pixel-perfect sizing uses the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] private Texture mTexture;
    [SerializeField] private Material mMat;

    public override Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set
        {
            if (mTexture == value) return;
            mTexture = value;
            MarkAsChanged();
        }
    }

    public override Material material
    {
        get { return mMat; }
        set
        {
            if (mMat == value) return;
            mMat = value;
            MarkAsChanged();
        }
    }

    public override void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex != null)
        {
            width = tex.width;
            height = tex.height;
        }
        base.MakePixelPerfect();
    }
}
