/*
 * Drives the hangar tuning side panel, where the player spends stat points on the selected bot.
 * InitStats builds one StatParam per bot stat id. UpdateStats fills them from the progression
 * client and pushes each one to the UI slot named "StatItemRight" plus its index, so stat order,
 * m_Stats index and slot name must line up. Plus and minus clicks ask the progression client to
 * change assigned points by one. A change of selected bot schedules UpdateStatAfterFrame, which
 * refreshes values, button states, point colors and the shared "Hangar.BarracksHasNew" flag.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using Fabric;
using Game.Progression.SaveData;
using Game.Progression.LevellingData;
using System.Linq;
using WelreLia;

public class UITuning : TUUIBaseScene
{
    /// <summary>
    /// Inclusive bounds on the integer value of a BotStatId; OnPlusClicked and OnMinusClicked act
    /// only on ids inside this range.
    /// </summary>
    private const int FirstBotStatUid = 805961729;
    private const int LastBotStatUid = 805961738;

	/// <summary>
	/// The open listener is added here and the close listener in InternalStart; InternalOnDestroy
	/// removes both, along with the bot listener.
	/// </summary>
	private void Awake()
    {
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnOpen>(this, TUUIEventHandler_TUUIEvent_OnOpen);
	}

	protected override void InternalStart ()
    {
        InitStats();

        UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Tuning);

        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, TUUIEventHandler_TUUIEvent_OnClose);
    }

    protected override void InternalOnDestroy()
    {
        DeInitStats();
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose);
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen);
    }

    private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIScene.TUUIEvent_OnOpen a)
    {
        // Only events whose gameObject is this panel play the sound; events for any other object
        // are ignored.
        if(a.gameObject == this.gameObject)
        {        
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Open", ActionType.PlaySound, null);
        }
    }

	private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose a)
    {
        if(a.gameObject == this.gameObject)
        {
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Close", ActionType.PlaySound, null);
        } 
	}

    #region Spare Points and colors
    /// <summary>
    /// Returns true only when there is at least one slot, some owned core has a count above zero,
    /// and some core is newly acquired; the last two checks may be met by different cores.
    /// </summary>
    public static bool HasNewPowerCore()
    {
        int numPowerCores = HangarManagerClient.GetNumPowerCoreSlots();

        if (numPowerCores == 0)
        {
            return false;
        }

        System.Collections.ObjectModel.ReadOnlyCollection<InventoryItem> playerCores = PlayerInventory.PowerCores();

        if (numPowerCores > 0)
        {
            if (playerCores.Any(a => a.count > 0))
            {
                if (PlayerInventory.PowerCores().Any(a => a.isNewlyAcquired))
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion

    #region Stats

    public Color sparePointsColor;
    public Color noSparePointsColor;

    /// <summary>
    /// Display state for one stat; these defaults stay in place until UpdateStats finds synced data
    /// for the stat, and remain if GetBotStat returns null.
    /// </summary>
    private class StatParam
    {
        public string name;
        public string description;
        public WelreLia.BotStatId type;
        public int valueMax = 300;
        public int valueCurrent = 125;
        public int valueDefault = 125;
        public float StatUnmodifiedBenefit;
        public float StatModifiedBenefit;
        public float StatValueModifier;
    }

    private StatParam[] m_Stats = new StatParam[System.Enum.GetNames(typeof(WelreLia.BotStatId)).Length];

    /// <summary>
    /// Returns PowerCores.None when the uid is outside the Bot section, the loadout is null, or
    /// slotIndex is not below the loadout length.
    /// </summary>
    public static WelreLia.PowerCores GetPowerCoreInSlot(int botUid, int slotIndex)
    {
        if(WelreLia.UidUtils.IsUidInSection<WelreLia.Bot>(botUid))
        {
            WelreLia.PowerCores[] powerCoreLoadout = LoadoutHelper.PowerCores((WelreLia.Bot)botUid);
            if (powerCoreLoadout != null && slotIndex < powerCoreLoadout.Length)
            {
                return powerCoreLoadout[slotIndex];
            }
        }

        return WelreLia.PowerCores.None;
    }

    private void InitStats()
    {
        int index = 0;
        var botStatIds = WelreLia.UidUtils.GetUidSectionElements<WelreLia.BotStatId>();
        foreach (WelreLia.BotStatId botStatId in botStatIds)
        {
            StatParam statParam = new StatParam();
            // Text keys are built from the enum name, e.g. Critical looks up
            // "UIHangarStatsCritical" and "UIHangarStatsCriticalDesc".
            TextID nameTextId = TextLookup.Lookup("UIHangarStats" + botStatId.ToString());            
            statParam.name = TextManager.Text(nameTextId);
            TextID descriptionTextId = TextLookup.Lookup("UIHangarStats" + botStatId.ToString() + "Desc");
            statParam.description = TextManager.Text(descriptionTextId);
            statParam.type = botStatId;
            this.m_Stats[index++] = statParam;
        }

        // Init stats
        UpdateStats();

        // Registered after the first UpdateStats, so later bot selections refresh the panel
        // through OnBotChanged; DeInitStats removes it.
        DataStore.instance.AddListener<WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);
    }

    private void DeInitStats()
    {
        DataStore.instance.RemoveListener<WelreLia.Bot>("Garage.SelectedBot.UID", OnBotChanged);
    }

    /// <summary>
    /// Nothing is refreshed when netUser is null. The current value is base plus assigned points,
    /// the default is the base, and the max is base plus the maximum assignable, so the UI shows
    /// assigned points by subtracting the default.
    /// </summary>
    private void UpdateStats()
    {
        var botStatIds = WelreLia.UidUtils.GetUidSectionElements<WelreLia.BotStatId>();
        int index = 0;
        if (netUser != null)
        {
            ProgressionManagerClient progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();
            index = 0;
            foreach (WelreLia.BotStatId botStatId in botStatIds)
            {
                var syncDataStat = progressionManagerClient.GetBotStat(botStatId);
                if (syncDataStat != null)
                {
                    // Example: base 100, assigned 15 and max assignable 20 give current 115,
                    // default 100 and max 120.
                    this.m_Stats[index].valueCurrent = syncDataStat.BasePoints + syncDataStat.AssignedPoints;
                    this.m_Stats[index].valueDefault = syncDataStat.BasePoints;
                    this.m_Stats[index].valueMax = syncDataStat.BasePoints + syncDataStat.MaxAssignablePoints;
                    this.m_Stats[index].StatUnmodifiedBenefit = syncDataStat.StatUnmodifiedBenefit;
                    this.m_Stats[index].StatModifiedBenefit = syncDataStat.StatModifiedBenefit;
                    this.m_Stats[index].StatValueModifier = syncDataStat.StatValueModifier;
                }
                ++index;
            }
            // Slot i receives m_Stats[i], which relies on the same element order used in
            // InitStats.
            for(int i = 0; i < botStatIds.Length; i++)
            {
                string statItemName = "StatItemRight" + i.ToString();
                UpdateStat(statItemName, i); 
            }
            // Update spare points
            if (progressionManagerClient != null)
            {
                Game.Progression.LevellingData.LevellingCommanderProgressionInfo progressedCommander = null;
                if (progressionManagerClient.GetLevellingDataCommander(out progressedCommander))
                {
                    int availableNotUsedStatPoints = progressedCommander.GetAvailableStatPoints();
                    int availableUsedStatPoints = progressedCommander.GetUsedStatPoints();
                    // AvailablePoints gets the sum of used and unused points, and SpentPoints gets
                    // the unused count; 3 unused and 5 used show "8" and "3".
                    this.SetProperty<string>("AvailablePoints", (availableUsedStatPoints + availableNotUsedStatPoints).ToString());
                    this.SetProperty<string>("SpentPoints", availableNotUsedStatPoints.ToString());
                }
            }
        }
    }

    /// <summary>
    /// With no unassigned points, every plus button turns off. A stat at zero keeps plus only if it
    /// is Critical. Otherwise, plus stays on while assigned points are below the maximum
    /// assignable.
    /// </summary>
    private void DisableButtonsIfNeeded()
    {
        bool outOfPoints = false;
        ProgressionManagerClient progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();

        Game.Progression.LevellingData.LevellingCommanderProgressionInfo progressedCommander = null;
        if (progressionManagerClient.GetLevellingDataCommander(out progressedCommander))
        {
            int availablePoints = progressedCommander.GetAvailableStatPoints();
            if (availablePoints == 0)
            {
                outOfPoints = true;
            }
        }
        var botStatIds = WelreLia.UidUtils.GetUidSectionElements<WelreLia.BotStatId>();
        for (int i = 0; i < botStatIds.Length; i++)
        {
            StatParam stat = this.m_Stats[i];
            string statItemName = "StatItemRight" + i.ToString();


            if (outOfPoints)
            {
                this.SetProperty<bool>(statItemName + ".EnablePlus", false);
            }
            else if (stat.valueCurrent == 0)
            {
                if (stat.type == WelreLia.BotStatId.Critical)
                {
                    this.SetProperty<bool>(statItemName + ".EnablePlus", true);
                    
                }
                else
                {
                    this.SetProperty<bool>(statItemName + ".EnablePlus", false);
                }
            }
            else
            {
                // With default 100, max 120 and current 115, 15 < 20 enables plus; at current 120
                // it turns off.
                this.SetProperty<bool>(statItemName + ".EnablePlus", stat.valueCurrent - stat.valueDefault < stat.valueMax - stat.valueDefault);
            }
            // Minus is enabled only while the current value is above the base, that is, while at
            // least one point is assigned.
            this.SetProperty<bool>(statItemName + ".EnableMinus", stat.valueCurrent > stat.valueDefault);
        }
    }


    /// <summary>
    /// Writes one slot's name, description, type, counter, color and computed values into
    /// properties prefixed with a_statItemName; a null entry is skipped.
    /// </summary>
    private void UpdateStat(string a_statItemName, int a_statIndex)
    {
        // Update blocks given the stat
        StatParam stat = this.m_Stats[a_statIndex];
        if (stat != null)
        {
            this.SetProperty<string>(a_statItemName + ".Name", stat.name);
            this.SetProperty<string>(a_statItemName + ".Description", stat.description);
            this.SetProperty<WelreLia.BotStatId>(a_statItemName + ".Type", stat.type);
            // The expression reduces to current equal to max, so a stat with every assignable
            // point spent gets the fixed highlight color.
            if ((stat.valueCurrent - stat.valueDefault - (stat.valueMax - stat.valueDefault)) == 0)
            {
                this.SetProperty<Color>(a_statItemName + ".PointsColor", new Color(1.0f, 0.5f, 0.0f));
            }
            else
            {
                this.SetProperty<Color>(a_statItemName + ".PointsColor", Color.white);
            }
            // Shown as assigned over assignable, e.g. "15/20" for the example above.
            this.SetProperty<string>(a_statItemName + ".Value", (stat.valueCurrent - stat.valueDefault).ToString() + "/" + (stat.valueMax - stat.valueDefault).ToString());
            // A non-Critical stat at zero shows zero values, disables plus, and replaces the
            // counter just written with "N/A".
            if (stat.valueCurrent == 0 && stat.type != WelreLia.BotStatId.Critical)
            {
                this.SetProperty<string>(a_statItemName + ".NewValue", "0.0");
                this.SetProperty<string>(a_statItemName + ".Bonus", "0.0%");
                this.SetProperty<bool>(a_statItemName + ".EnablePlus", false);
                this.SetProperty<string>(a_statItemName + ".Value", "N/A");
            }
            else
            {
                if (stat.type == WelreLia.BotStatId.Critical)
                {
                    // Critical at zero shows a 1.0 multiplier; otherwise it shows 1 plus the
                    // modified benefit, e.g. 0.15 gives "1.15" with a bonus of "15.0%".
                    if (stat.valueCurrent == 0)
                    {
                        this.SetProperty<string>(a_statItemName + ".NewValue", string.Format("{0:0.0}", 1.0f));
                    }
                    else
                    {
                        this.SetProperty<string>(a_statItemName + ".NewValue", "[00ff54]" + (1.0f + stat.StatModifiedBenefit).ToString("0.00"));
                    }
                    
                    this.SetProperty<string>(a_statItemName + ".Bonus", string.Format("{0:0.0%}", (stat.StatModifiedBenefit)));

                }
                else
                {
                    //New Value
                    if (stat.StatUnmodifiedBenefit == stat.StatModifiedBenefit)
                    {
                        // The plain value is written when modifiers leave the benefit unchanged;
                        // any difference gets the prefixed form.
                        this.SetProperty<string>(a_statItemName + ".NewValue", string.Format("{0:0.0}", stat.StatModifiedBenefit));
                    }
                    else
                    {
                        this.SetProperty<string>(a_statItemName + ".NewValue", "[00ff54]" + (string.Format("{0:0.0}", stat.StatModifiedBenefit)));
                    }

                    //Benefit
                    float statPercentage = (stat.StatModifiedBenefit - stat.StatUnmodifiedBenefit) / stat.StatUnmodifiedBenefit;
                    // Bonus is the relative change from modifiers, e.g. unmodified 200 and
                    // modified 230 give 0.15, formatted as "15.0%".
                    this.SetProperty<string>(a_statItemName + ".Bonus", string.Format("{0:0.0%}", statPercentage));
                    
                    
                }
            }
        }
    }

    /// <summary>
    /// The stat is found through the button's parent object name, which must match a slot such as
    /// "StatItemRight2" so that its ".Type" property resolves. Each click requests one point, and
    /// the panel itself is not redrawn here.
    /// </summary>
    public void OnPlusClicked()
    {
        UIButton a_button = UIButton.current;

        WelreLia.BotStatId type = this.GetProperty<WelreLia.BotStatId>(a_button.transform.parent.name + ".Type");

        if (netUser != null && (int)type >= FirstBotStatUid && (int)type <= LastBotStatUid)
        {
            ProgressionManagerClient progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();
            if (progressionManagerClient != null)
            {
                progressionManagerClient.IncreaseBotStatPlayerAssignedPoints(type, 1);
            }
        }
    }

    /// <summary>
    /// Mirrors OnPlusClicked, requesting one point fewer.
    /// </summary>
    public void OnMinusClicked()
    {
        UIButton a_button = UIButton.current;
        WelreLia.BotStatId type = this.GetProperty<WelreLia.BotStatId>(a_button.transform.parent.name + ".Type");

        if (netUser != null && (int)type >= FirstBotStatUid && (int)type <= LastBotStatUid)
        {
            ProgressionManagerClient progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();
            if (progressionManagerClient != null)
            {
                progressionManagerClient.DecreaseBotStatPlayerAssignedPoints(type, 1);
            }
        }
    }
    #endregion

    private void OnBotStatChanged()
    {
        StartCoroutine(UpdateStatAfterFrame());
    }

    /// <summary>
    /// Both arguments are ignored; any change of selected bot triggers a deferred full refresh.
    /// </summary>
    private void OnBotChanged(WelreLia.Bot a, WelreLia.Bot b)
    {
        StartCoroutine(UpdateStatAfterFrame());
    }

    private System.Collections.IEnumerator UpdateStatAfterFrame()
    {
        // The two end-of-frame waits put the refresh two frames after the trigger instead of
        // inside the listener call.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // do not recalc the has new if its already true (to prevent jumping)
        bool barracksHasNew = DataStore.instance.GetValue<bool>("Hangar.BarracksHasNew");

        UpdateStats();

        DisableButtonsIfNeeded();

        // With spare points, a false flag is recomputed, which makes it true. Without spare
        // points, a true flag is recomputed and may clear. A flag that is already true stays true
        // while spare points remain.
        if (UIGarage.HasSpareTuningPoints())
        {
			if(!barracksHasNew)
			    barracksHasNew = UIGarage.HasSpareTuningPoints() || UIGarage.RespraysHasNew() || UIGarage.HasNewBot();

            this.SetProperty<bool>("HasNewPoints", true);
            this.SetProperty<Color>("PointsColor", sparePointsColor);
            this.SetProperty<Color>("LabelColor", Color.white);
        }
        else
        {
			if(barracksHasNew)
                barracksHasNew = UIGarage.HasSpareTuningPoints() || UIGarage.RespraysHasNew() || UIGarage.HasNewBot();

            this.SetProperty<bool>("HasNewPoints", false);
            this.SetProperty<Color>("PointsColor", noSparePointsColor);
            this.SetProperty<Color>("LabelColor", Color.grey);
        }
        
        DataStore.instance.SetValue<bool>("Hangar.BarracksHasNew", barracksHasNew);
    }
}
