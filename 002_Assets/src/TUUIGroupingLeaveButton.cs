/*
 * Dispatches a LeaveRequest event on click for the grouping panel to handle.
 */
using UnityEngine;

public class TUUIGroupingLeaveButton : MonoBehaviour
{
    private void OnClick()
    {
        LeaveRequest groupData = new LeaveRequest();

        EventDispatcher.instance.DispatchEvent(groupData, true);
    }
}
