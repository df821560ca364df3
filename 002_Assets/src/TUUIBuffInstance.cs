/*
 * Shows one buff icon: Start caches the sprite and label, and Update toggles the frame, shrinks
 * the fill as endTime nears and shows stack counts of 2 or more each frame. SetDestroy fades the
 * object out through its TweenAlpha, then destroys it.
 */
using UnityEngine;

public class TUUIBuffInstance : MonoBehaviour {
    public float endTime;
    public float originalDuration;

    public int moduleGuid;

    public string genericIcon;
    public string icon;
    public Color iconColor;

    public bool frameOn;

    public int quantity;

    public GameObject fillObject;
    public GameObject iconObject;
    public GameObject frameObject;
    public GameObject quantityObject;

    public bool useTarget;
    public bool updated;

	UISprite fillSprite;
	UISprite iconSprite;
	UILabel quantityLabel;
    TweenAlpha tweenComponent;

	void Start()
    {
        fillSprite = fillObject.GetComponent<UISprite>();
	    iconSprite = iconObject.GetComponent<UISprite>();
        iconSprite.spriteName = genericIcon;
        iconSprite.color = iconColor;
        iconSprite.MakePixelPerfect();

        quantityLabel = quantityObject.GetComponent<UILabel>();
        tweenComponent = GetComponent<TweenAlpha>();
	}
	
	void CheckFrameOn()
    {
	    if(frameOn)
        {
	        if(!frameObject.activeSelf)
	            frameObject.SetActive(true);
	    }
        else
        {
            if(frameObject.activeSelf)
                frameObject.SetActive(false);
        }
	}
    
    void SetFill()
    {
        // The remaining fraction of originalDuration is clamped to 0 to 1. For example, with 10
        // seconds left of 20 the fill is 0.5.
        float remainingDuration = endTime - Time.time;
        float fillAlpha = remainingDuration / originalDuration;
        fillAlpha = (fillAlpha > 1.0f) ? 1.0f : ((fillAlpha < 0.0f) ? 0.0f : fillAlpha);

        fillSprite.fillAmount = fillAlpha;
    }

    void SetQuantity()
    {
        // Counts of 0 or 1 show no number; the text is written only when it differs from the
        // current label.
        if(quantity < 2)
        {
            if(quantityLabel.text != string.Empty)
                quantityLabel.text = string.Empty;

            return;
        }

        if(quantity > 0 && quantityLabel.text != quantity.ToString())
            quantityLabel.text = quantity.ToString();
    }

	void Update()
    {
		CheckFrameOn();
	    SetFill();
        SetQuantity();
	}

    public void SetDestroy()
    {
        // The first call, with no callback set, sets SetDestroy as the tween's finish callback and
        // plays the fade backwards. When the fade finishes and calls back, the callback is no
        // longer empty, so the object is destroyed. Without a tween it is destroyed at once.
        if(tweenComponent && tweenComponent.callWhenFinished == string.Empty)
        {
            tweenComponent.callWhenFinished = "SetDestroy";
            tweenComponent.eventReceiver = gameObject;
            tweenComponent.Play(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
