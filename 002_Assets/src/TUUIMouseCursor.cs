/*
 * Chooses the cursor texture each frame from the object the NGUI camera reports as hovered. Over
 * SpinWithMouse objects it shows a rotate cursor, with a vehicle or bot version chosen by a data
 * store flag. Enabled buttons with handlers, button colors with interaction components, and
 * toggles get the click cursor, and everything else gets the pointer. Other hovered objects are
 * re-evaluated only when the hover target changes, tracked through previousHover.
 */
using UnityEngine;

public class TUUIMouseCursor : MonoBehaviour
{
    private Texture2D currentCursor;
    public Texture2D pointCursor;
    public Texture2D clickCursor;
    public Texture2D rotatorBotCursor;
    public Texture2D rotatorVehCursor;

    /// <summary>
    /// Refreshed on every cursor update; comparing against it stops the cursor being set again
    /// while the hover target stays the same.
    /// </summary>
    public GameObject previousHover = null;

    public Vector2 debugOffset;
    
    void Start()
    {
        currentCursor = pointCursor;
        UpdateCurrentCursor();
    }

    void Update()
    {
        if ( UICamera.hoveredObject != null )
        {
            SpinWithMouse spinButton = UICamera.hoveredObject.GetComponent<SpinWithMouse>();
            // This is checked before the hover-change test, so the rotate cursor is set again
            // every frame while the object stays hovered.
            if ( spinButton != null)
            {
                bool botIsVehicle = TUUIDataStore.instance.GetValue<bool>("Garage.BotIsVehicle");
                if (botIsVehicle)
                {
                    currentCursor = rotatorVehCursor;
                }
                else
                {
                    currentCursor = rotatorBotCursor;
                }
                
                UpdateCurrentCursor(new Vector2(0.5f, 0.5f));
            }
            else if ( UICamera.hoveredObject != previousHover )
            {
                UIButton uiButton = UICamera.hoveredObject.GetComponent<UIButton>();
                UIButtonColor uiButtonColor = UICamera.hoveredObject.GetComponent<UIButtonColor>();

                // A button counts only if it is enabled and has click delegates or one of the
                // message or scene-opening components.
                if (uiButton != null && uiButton.isEnabled && (uiButton.onClick.Count > 0 || ObjectHasInteraction(UICamera.hoveredObject)))
                {
                    currentCursor = clickCursor;
                    UpdateCurrentCursor(new Vector2(0.5f, 0.5f));
                }
                else if (uiButtonColor != null && uiButtonColor.isEnabled && ObjectHasInteraction(UICamera.hoveredObject))
                {
                    currentCursor = clickCursor;
                    UpdateCurrentCursor(new Vector2(0.5f, 0.5f));
                }
                else if (UICamera.hoveredObject.GetComponent<UIToggle>())
                {
                    currentCursor = clickCursor;
                    UpdateCurrentCursor(new Vector2(0.5f, 0.5f));
                }
                else
                {
                    currentCursor = pointCursor;
                    UpdateCurrentCursor();
                }
            }
        
        }
        else
        {
            // With nothing hovered, the pointer cursor is set again every frame.
            currentCursor = pointCursor;
            UpdateCurrentCursor();
        }
    }

    private void UpdateCurrentCursor()
    {
        previousHover = UICamera.hoveredObject;
        
        Cursor.SetCursor(currentCursor, debugOffset, CursorMode.Auto);
    }
    
    private void UpdateCurrentCursor(Vector2 hotSpot)
    {
        previousHover = UICamera.hoveredObject;
        
        Cursor.SetCursor(currentCursor, debugOffset, CursorMode.Auto);
    }

    /// <summary>
    /// Returns true if any of the three components exists, since Unity objects convert to bool as a
    /// not-null test.
    /// </summary>
    private bool ObjectHasInteraction(GameObject go)
    {
        UIButtonMessage message = go.GetComponent<UIButtonMessage>();
        TUUIButtonMessage tuuiMessage = go.GetComponent<TUUIButtonMessage>();
        TUUIButtonOpenScene openScene = go.GetComponent<TUUIButtonOpenScene>();

        return message || tuuiMessage || openScene;
    }
}
