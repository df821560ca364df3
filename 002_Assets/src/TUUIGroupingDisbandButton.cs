using UnityEngine;

public class TUUIGroupingDisbandButton : MonoBehaviour
{
    private void OnClick()
    {
        // Handled by TUUIGrouping.OnDisbandRequest.
        DisbandGroupRequest groupData = new DisbandGroupRequest();

        Creb.instance.DispatchEvent(groupData, true);
    }
}
