/*
 * On click, disables this object's collider so it receives no further clicks, then raises the
 * static OnTutorialButtonClicked event if anything has subscribed.
 */
using UnityEngine;

public class TUUIHangarTutorialButton : MonoBehaviour
{
    public static event System.Action OnTutorialButtonClicked;

    private void OnClick()
    {
        // Disable the button's collider
        collider.enabled = false;

        if ( OnTutorialButtonClicked != null )
        {
            OnTutorialButtonClicked();
        }
    }    
}
