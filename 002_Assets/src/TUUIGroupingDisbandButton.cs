/*
 * Dispatches a DisbandGroupRequest event on click for the grouping panel to handle.
 */
using UnityEngine;

public class TUUIGroupingDisbandButton : MonoBehaviour
{
    private void OnClick()
    {
        DisbandGroupRequest groupData = new DisbandGroupRequest();

        EventDispatcher.instance.DispatchEvent(groupData, true);
    }
}
