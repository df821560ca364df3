/*
 * Shows a callout with title, body, confirm and cancel, placed at an offset from a named scene
 * object. The static CreateCallout writes path, offset and texts into TUUIDataStore and only then
 * asks for the scene to open, so InternalStart can read them back; the clicks report the answer
 * through flags in the same store and close the scene.
 */
using UnityEngine;

public class UIConfirmCallout : TUUIBaseScene
{
    private GameObject attachedObject;

    private string attachedObjectPath = null;

    private Vector3 offset;

    public UIConfirmCallout()
    { 
    }

    /// <summary>
    /// Create a game object above the object at the path specified. The offset is the distance above the object. 
    /// </summary>
    public static void CreateCallout(string attachedObjectPath, Vector3 offset, TextID title, TextID body)
    {
        CreateCallout(attachedObjectPath, offset, TextManager.Text(title), TextManager.Text(body));
    }

    /// <summary>
    /// Create a game object above the object at the path specified. The offset is the distance above the object. 
    /// </summary>
    public static void CreateCallout(string attachedObjectPath, Vector3 offset, string title, string body)
    {
        // Only x and y are stored; the offset's z is dropped and InternalStart rebuilds it as 0.
        TUUIDataStore.instance.SetValue<string>("ConfirmCallout.AttachedObjectPath", attachedObjectPath);
        TUUIDataStore.instance.SetValue<float>("ConfirmCallout.Position.X", offset.x);
        TUUIDataStore.instance.SetValue<float>("ConfirmCallout.Position.Y", offset.y);

        TUUIDataStore.instance.SetValue<string>("ConfirmCallout.Title", title);
        TUUIDataStore.instance.SetValue<string>("ConfirmCallout.Text", body);

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIConfirmCallout",TUUILayer.Popup2,false), true);
    }

    protected override void InternalStart()
    {
        attachedObjectPath = TUUIDataStore.instance.GetValue<string>("ConfirmCallout.AttachedObjectPath");

        float offsetX = TUUIDataStore.instance.GetValue<float>("ConfirmCallout.Position.X");
        float offsetY = TUUIDataStore.instance.GetValue<float>("ConfirmCallout.Position.Y");

        offset = new Vector3(offsetX, offsetY, 0f);

        // A null path gives a free callout placed at the offset alone, which is never cancelled on
        // its own.
        if (attachedObjectPath != null)
        {
            attachedObject = GameObject.Find(attachedObjectPath);
        }

        if (attachedObject != null)
        {
            InternalUpdate();
        }
        else
        {
            this.transform.localPosition = offset;
        }

        TUUIDataStore.instance.SetValue<bool>("ConfirmCallout.Active", true);
    }

    /// <summary>
    /// Follows the target by its local position plus the offset; a path that was set but whose
    /// object was never found or has since been destroyed cancels the callout.
    /// </summary>
    protected override void InternalUpdate()
    {
        if (attachedObject != null)
        {
            this.transform.localPosition = attachedObject.transform.localPosition + offset;
        }
        else if (attachedObjectPath != null)
        {
            OnCancelClicked(this.gameObject);
        }
    }

    /// <summary>
    /// Sets ConfirmClicked and clears Active before closing the scene named after the clicked
    /// object, so readers of the store see the answer.
    /// </summary>
    public void OnConfirmClicked(GameObject go)
    {
        TUUIDataStore.instance.SetValue<bool>("ConfirmCallout.ConfirmClicked", true);
        TUUIDataStore.instance.SetValue<bool>("ConfirmCallout.Active", false);

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(go.name, false), true);
    }

    public void OnCancelClicked(GameObject go)
    {
        TUUIDataStore.instance.SetValue<bool>("ConfirmCallout.CancelClicked", true);
        TUUIDataStore.instance.SetValue<bool>("ConfirmCallout.Active", false);

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(go.name, false), true);
    }
}
