using WelreLia;
using UnityEngine;

/// <summary>
/// Ignites a target object one time.
/// </summary>
public class ActivateContextTrigger : ContextTrigger
{
    public GameObject targetObject;

    /// <summary>
    /// Enables reset of the activation state.
    /// </summary>
    public bool AutoReset;

    private bool isActive;

    [Uid] public int controlObjective;
    public int controlValue;

    /// <summary>
    /// The state is kept only in a local field for immediate feedback and is not checked by any
    /// other shown code.
    /// </summary>
    [RPC]
    void SetActive(bool active)
    {
        this.isActive = active;
    }

    /// <summary>
    /// The attached-object check runs first, so its reason takes precedence over the already-active
    /// reason.
    /// </summary>
    public override bool CanInteract(GameObject user, out LocalizedString reason)
    {
        // Check to see if the target object is probably destroyed first... 
        if (!CanInteractWithAttachedObject(targetObject, user, out reason))
        {
            return false;
        }

        // This does not change the state... it is just a boolean that is cached on the local side
        // to provide immediate feedback.
        if (isActive)
        {
            reason = LocalizedString.New(TextID.UIGameInteractionAlreadyActive);
            return false;
        }

        return base.CanInteract(user, out reason);
    }
}
