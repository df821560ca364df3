/*
 * Dispatches a KickRequest carrying this button's 1-based slot number when clicked.
 */
using UnityEngine;

public class TUUIGroupingKickButton : MonoBehaviour
{
    public int slot;

    private void OnClick()
    {
        KickRequest groupData = new KickRequest();
        groupData.slot = slot;

        EventDispatcher.instance.DispatchEvent(groupData, true);
    }
}
