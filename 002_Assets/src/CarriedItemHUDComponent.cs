using UnityEngine;
using uLink;

public class CarriedItemHUDComponent : LocatorHUDComponent
{
    /// <summary>
    /// Hides the base locator marker when the carrier is the local player, and shows it for any
    /// other carrier.
    /// </summary>
    public void SetCarrier(GameObject carrier)
    {
        if (carrier == PlayerControlClient.localPlayer)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }
}
