/*
 * Shows or hides a group marker sprite from the marker string held on the proxy's network HUD
 * component. SaveMarkerString writes that string and refreshes the sprite.
 */
using UnityEngine;
using System.Linq;

public class TUUIGroupLeaderTargetMarking : MonoBehaviour
{
    public TUUIProxyHUDInstance proxyHUDInstance;
    public UISprite marker;

    GroupingUserClient groupingUser;

    /// <summary>
    /// Starts true, so the first Update with an empty group clears the marker.
    /// </summary>
    bool grouped = true;

    void Start()
    {
        groupingUser = IGameUI.GetGroupingUser();
        UpdateDataStore();
    }

    public void SaveMarkerString(string component)
    {
        // Without a proxy, HUD component or network component the marker string cannot be stored,
        // and the sprite is not refreshed.
        if (!proxyHUDInstance || !proxyHUDInstance.GetProxyHUDComponent() || !proxyHUDInstance.GetProxyHUDComponent().networkProxyHUDComponent)
        {
            return;
        }
        
        proxyHUDInstance.GetProxyHUDComponent().networkProxyHUDComponent.markerString = component;
        UpdateDataStore();
    }

    void UpdateDataStore()
    {
        if (!proxyHUDInstance || !proxyHUDInstance.GetProxyHUDComponent() || !proxyHUDInstance.GetProxyHUDComponent().networkProxyHUDComponent)
        {
            marker.enabled = false;
            return;
        }
        
        string c_icon = proxyHUDInstance.GetProxyHUDComponent().networkProxyHUDComponent.markerString;
        
        // Empty, "Remove" or ungrouped all hide the sprite. The sprite name is still assigned
        // below even when hidden.
        if(c_icon == string.Empty || c_icon == "Remove" || !grouped)
        {
            marker.enabled = false;
        }
        else
        {
            marker.enabled = true;
        }
        marker.spriteName = c_icon;
    }

    void Update()
    {
        if(groupingUser && !groupingUser.Members.Any() && grouped)
        {
            SaveMarkerString(string.Empty);
            grouped = false;
        }
        else
        {
            grouped = true;
        }
    }
}
