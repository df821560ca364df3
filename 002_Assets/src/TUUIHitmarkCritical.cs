/*
 * Holds the labels, sprites and tweens of a critical-hit marker; DestroyHitmark removes the
 * marker's whole game object.
 */
using UnityEngine;

public class TUUIHitmarkCritical : MonoBehaviour
{
    // Fields
    public UILabel hitLabel;
    public UILabel effectLabel;
    public GameObject octagonSprite;
    public UISprite damageTypeSprite;
    public TweenScale scaleTween;
    public TweenAlpha alphaTween;

    // Methods
    public void DestroyHitmark()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
