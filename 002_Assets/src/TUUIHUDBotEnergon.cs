/*
 * Shows the local character's bot energon store as a fill bar with current and maximum labels,
 * redrawn only when the stored amount changes.
 */
using UnityEngine;

public class TUUIHUDBotEnergon : MonoBehaviour
{

    // Fields
    public UISprite progressSlider;
    public UILabel currentAmountLabel;
    public UILabel maxAmountLabel;
    private NetworkUserClientState networkUserClientState;
    /// <summary>
    /// -1 never matches a real amount, so the first valid reading always redraws.
    /// </summary>
    private int currentValue = -1;

    // Methods
    private void Start()
    {
        CacheClientState();
        progressSlider.fillAmount = 0f;
        currentAmountLabel.text = "0";
        maxAmountLabel.text = GetMaxBotEnergon().ToString();
    }

    /// <summary>
    /// Leaves the cached state null while no owner network user exists; the getters retry on each
    /// call.
    /// </summary>
    private void CacheClientState()
    {
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

        if (ownerNetworkUser != null)
        {
            networkUserClientState = ownerNetworkUser.GetComponent<NetworkUserClientState>();
        }
    }

    private void Update()
    {
        // Unity objects test false when unassigned or destroyed, so nothing is drawn unless all
        // three widgets exist.
        if (progressSlider && currentAmountLabel && maxAmountLabel)
        {
            this.UpdateValue();
        }
    }

    private void UpdateValue()
    {
        int botEnergon = GetBotEnergon();

        // Check for a change
        if (botEnergon != -1 && currentValue != botEnergon)
        {
            // -1 means there is no state yet. Example: 30 stored of 120 capacity gives a fill of
            // 0.25.
            int maxValue = GetMaxBotEnergon();
            float fillAmount = (float)botEnergon / (float)maxValue;

            progressSlider.fillAmount = fillAmount;
            currentAmountLabel.text = botEnergon.ToString();
            maxAmountLabel.text = maxValue.ToString();

            currentValue = botEnergon;
        }
    }

    /// <summary>
    /// Returns -1 until a client state can be cached.
    /// </summary>
    private int GetBotEnergon()
    {
        if (networkUserClientState == null)
        {
            CacheClientState();
        }

        if (networkUserClientState != null)
        {
            return networkUserClientState.Character.EnergonBotStore;
        }

        return -1;
    }

    private int GetMaxBotEnergon()
    {
        if (networkUserClientState == null)
        {
            CacheClientState();
        }

        if (networkUserClientState != null)
        {
            return networkUserClientState.Character.EnergonBotCapacity;
        }

        return -1;
    }
}
