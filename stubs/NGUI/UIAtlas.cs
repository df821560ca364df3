// Stand-in for the NGUI toolkit: UIAtlas (a texture holding named sprites) and UISpriteData (one
// sprite's rectangle and borders in it).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
    public int borderLeft = 0;
    public int borderRight = 0;
    public int borderTop = 0;
    public int borderBottom = 0;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] private Material material;
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    internal Material spriteMaterial
    {
        get { return material; }
    }

    public Texture texture
    {
        get { return material != null ? material.mainTexture : null; }
    }

    /// <summary>
    /// Unlike NGUI's UIAtlas, this stub consults no replacement atlas and searches only its own
    /// sprite list, one entry at a time.
    /// </summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        for (int i = 0; i < mSprites.Count; ++i)
        {
            UISpriteData sd = mSprites[i];
            if (sd != null && sd.name == name) return sd;
        }
        return null;
    }
}
