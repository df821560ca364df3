/*
 * Resizes the assigned sprite to its native pixel size whenever its sprite name changes, checked
 * every frame.
 */
using UnityEngine;

public class TUUIMakePixelPerfect : MonoBehaviour
{
    public UISprite sprite;

    private string lastSpriteName;

    private void Update()
    {
        if (this.sprite && this.sprite.spriteName != this.lastSpriteName)
        {
            this.lastSpriteName = this.sprite.spriteName;
            this.sprite.MakePixelPerfect();
        }
    }
}
