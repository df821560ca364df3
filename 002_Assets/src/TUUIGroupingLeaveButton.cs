using UnityEngine;

public class TUUIGroupingLeaveButton : MonoBehaviour
{
    private void OnClick()
    {
        // Handled by TUUIGrouping.OnLeaveRequest.
        LeaveRequest groupData = new LeaveRequest();

        Creb.instance.DispatchEvent(groupData, true);
    }
}
