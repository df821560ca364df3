/*
 * Drives a donation panel for raw and refined Energon. On its first update it seeds the automatic
 * and allocation sliders from the stored percentages. After that, every frame it reads four slider
 * properties and writes any changed percentages back through HangarManagerClient. It also
 * republishes totals, donation amounts, enable flags, the hangar/faction split and the rewards
 * those amounts would earn. Slider callbacks only store their value in scene properties, while the
 * donate handler turns the two donation sliders into amounts the same way the update does and then
 * zeroes them.
 */
using DonationRewardData = HBonusRewards;
using UnityEngine;

public class UIDonateEnergon : TUUIBaseScene
{
    /// <summary>
    /// Cleared after the first update, so seeding from the stored percentages happens once and
    /// later frames let the sliders lead.
    /// </summary>
    private bool bFirstupdate = true;

    protected override void InternalStart()
    {
        Logging.Logger.Info(UILog.UI_SCENES, new object[]
        {
            ">>> UIDonateEnergon.InternalStart: "
        });
    }

    protected override void InternalUpdate()
    {
        if (this.bFirstupdate)
        {
            // Stored percentages are scaled by 0.01 into slider values, so 40 becomes 0.4.
            this.SetProperty<float>("SliderAutomatic", (float)HangarManagerClient.GetDonationPercentage(base.netUser) * 0.01f, false);
            this.SetProperty<float>("SliderAllocation", (float)HangarManagerClient.GetBotWithdrawlPercentage(base.netUser) * 0.01f, false);
            this.SetProperty<bool>("EnabledAutomatic", true, false);
            this.bFirstupdate = false;
        }
        // With no user these flags are set to false.
        this.SetProperty<bool>("EnabledRaw", base.netUser != null && HangarManagerClient.GetTotalRawEnergon(base.netUser) > 0, true);
        this.SetProperty<bool>("EnabledRefined", base.netUser != null && HangarManagerClient.GetRefinedEnergon(base.netUser) > 0, true);
        // The readout below runs when there is a user, and also whenever no TUUIRoot instance
        // exists.
        if (base.netUser != null || TUUIRoot.instance == null)
        {
            int totalRawEnergon = HangarManagerClient.GetTotalRawEnergon(base.netUser);
            int refinedEnergon = HangarManagerClient.GetRefinedEnergon(base.netUser);
            int botWithdrawlMaxValue = HangarManagerClient.GetBotWithdrawlMaxValue(base.netUser);
            this.SetProperty<string>("TotalRawEnergon", totalRawEnergon.ToString(), true);
            this.SetProperty<string>("TotalRefinedEnergon", refinedEnergon.ToString(), true);
            this.SetProperty<string>("TotalAllocation", botWithdrawlMaxValue.ToString(), true);
            float property = this.GetProperty<float>("SliderAllocation");
            float property2 = this.GetProperty<float>("SliderRaw");
            float property3 = this.GetProperty<float>("SliderRefined");
            float property4 = this.GetProperty<float>("SliderAutomatic");
            int botWithdrawlValue = HangarManagerClient.GetBotWithdrawlValue(base.netUser);
            // Each donation amount is the total times its slider, floored. For example, 250 raw at
            // 0.5 gives 125, and 3 at 0.5 gives 1.
            int num2 = Mathf.FloorToInt((float)totalRawEnergon * property2);
            int num3 = Mathf.FloorToInt((float)refinedEnergon * property3);
            int donationPercentage = HangarManagerClient.GetDonationPercentage(base.netUser);
            int num4 = Mathf.FloorToInt(property4 * 100f);
            // Writes back only when the floored slider percentage differs, so a steady slider does
            // not call SetDonationPercentage every frame. For example, 0.456 floors to 45 and
            // matches a stored 45.
            if (donationPercentage != num4)
            {
                HangarManagerClient.SetDonationPercentage(base.netUser, Mathf.FloorToInt(property4 * 100f));
            }
            int botWithdrawlPercentage = HangarManagerClient.GetBotWithdrawlPercentage(base.netUser);
            int num5 = Mathf.FloorToInt(property * 100f);
            if (botWithdrawlPercentage != num5)
            {
                HangarManagerClient.SetBotWithdrawlPercentage(base.netUser, Mathf.FloorToInt(property * 100f));
            }
            this.SetProperty<string>("AllocationRawEnergon", botWithdrawlValue.ToString(), true);
            this.SetProperty<string>("DonationRawEnergon", num2.ToString(), true);
            this.SetProperty<string>("DonationRefinedEnergon", num3.ToString(), true);
            // Donation is enabled only when at least one floored amount is positive.
            this.SetProperty<bool>("EnabledDonation", num2 > 0 || num3 > 0, true);
            this.SetProperty<bool>("EnabledAllocation", true, true);
            int num6 = Mathf.FloorToInt(property4 * 100f);
            // The two labels always add up to 100; a slider at 0.3 shows "70%" for hangar and
            // "30%" for faction.
            this.SetProperty<string>("ValueHangar", (100 - num6).ToString() + "%", true);
            this.SetProperty<string>("ValueFaction", num6.ToString() + "%", true);
            // Rewards are recalculated every frame from the amounts about to be donated, so the
            // preview follows the sliders.
            DonationRewardData donationRewardData = HangarManagerClient.CalcDonationRewards(base.netUser, num2, num3);
            this.SetProperty<string>("EarnFWP", donationRewardData.rewardFWP.ToString(), true);
            this.SetProperty<string>("EarnRelics", donationRewardData.rewardRelics.ToString(), true);
        }
    }

    public void OnCloseClicked()
    {
        EventDispatcher instance = EventDispatcher.instance;
        TUUIRoot.TUUIEvent_CloseScene tUUIEvent_CloseScene = new TUUIRoot.TUUIEvent_CloseScene(base.gameObject, false);
        instance.DispatchEvent(tUUIEvent_CloseScene, true);
    }

    private void OnDonateClicked()
    {
        if (base.netUser != null)
        {
            int totalRawEnergon = HangarManagerClient.GetTotalRawEnergon(base.netUser);
            int refinedEnergon = HangarManagerClient.GetRefinedEnergon(base.netUser);
            float property = this.GetProperty<float>("SliderRaw");
            float property2 = this.GetProperty<float>("SliderRefined");
            // Uses the same flooring as InternalUpdate, so the donated amounts match what the
            // panel showed.
            int value = Mathf.FloorToInt((float)totalRawEnergon * property);
            int value2 = Mathf.FloorToInt((float)refinedEnergon * property2);
            HangarManagerClient.DonateEnergon(base.netUser, value, value2);
            // Resetting both sliders makes the next update show zero donation and disable
            // donating.
            this.SetProperty<float>("SliderRaw", 0f, true);
            this.SetProperty<float>("SliderRefined", 0f, true);
        }
    }

    private void OnSliderChange_Automatic(float value)
    {
        this.SetProperty<float>("SliderAutomatic", value, true);
    }

    private void OnSliderChange_Raw(float value)
    {
        this.SetProperty<float>("SliderRaw", value, true);
    }

    private void OnSliderChange_Refined(float value)
    {
        this.SetProperty<float>("SliderRefined", value, true);
    }

    public void OnSliderChange_Allocation()
    {
        // Takes the value from UIProgressBar.current, the bar whose change callback is running,
        // rather than from a parameter.
        this.SetProperty<float>("SliderAllocation", UIProgressBar.current.value, true);
    }
}
