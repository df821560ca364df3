/*
 * Builds the award list for whichever tab the player selects and publishes it, along with the
 * selected award, as named UI properties. A tab click finds the matching TabCategory. UpdateItems
 * then resolves its uidCategory to an enum type, turns each enum value that has item data into an
 * InventoryData entry in mItems, and writes one "MedalItem{i}" property group per entry. After a
 * rebuild the first entry is selected; a later click reads the index from the digits in the
 * clicked object's name and republishes the "SelectedItem" properties from mItems. An inventory
 * change rebuilds the current tab's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Logging;
using WelreLia;

public class UIAwardsScreen : TUUIBaseScene
{
    /// <summary>
    /// Chooses how GetAwardCountString forms each item's count text: Medals and ChampagneMoments
    /// show an earned count, Achievements a floored percentage, and None or BotChallenges always
    /// show "0".
    /// </summary>
    public enum AwardType
    {
        None,
        Medals,
        Achievements,
        ChampagneMoments,
        BotChallenges
    }

    [SerializeField]
    TabCategory[] m_tabCategories;

    /// <summary>
    /// Inspector-configured tab. uidCategory names a nested enum type in the WelreLia namespace; the
    /// type decides how the per-item count string is formed.
    /// </summary>
    [Serializable]
    class TabCategory
    {
        public GameObject tabButton;
        public string uidCategory;
        public AwardType type;
    }

    /// <summary>
    /// Tab whose entries are in mItems. It is set by UpdateItems and stays null until a tab is
    /// first chosen, so OnInventoryChanged does nothing before then.
    /// </summary>
    TabCategory m_currentTabCategory;

    [SerializeField]
    GameObject m_initialTabButton;
    /// <summary>
    /// Index into mItems of the shown item, or -1 when nothing is selected.
    /// </summary>
    int m_selectedItemIndex = -1;
    List<InventoryData> mItems = new List<InventoryData>();

    protected override void InternalStart()
    {
        UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Awards);
    }

    private void OnInventoryChanged()
    {
        if (m_currentTabCategory != null)
            UpdateItems(m_currentTabCategory);
    }

    protected override void InternalUpdate()
    {
    }

    private void OnInventoryItemClicked(GameObject inGO)
    {
        Logger.Info(UILog.UI_SCENES, "OnInventoryItemClicked " + inGO.name);

        // The index is the first run of digits in the object name, so "MedalItem12" gives 12,
        // which matches the property names UpdateItems writes; clickable items must therefore
        // carry their list index in their name.
        string value = Regex.Match(inGO.name, @"\d+").Value;
        m_selectedItemIndex = int.Parse(value);

        UpdateSelectedItemIndex(m_selectedItemIndex);
    }

    void UpdateSelectedItemIndex(int inIndex)
    {
        // Out-of-range indexes, including the -1 "none" value, only mark the selection invalid and
        // never read mItems.
        if (mItems.Count > inIndex && inIndex >= 0)
        {
            UpdateSelectedItem(mItems[inIndex]);
            SetProperty("SelectedItem.Valid", true);
        }
        else
        {
            SetProperty("SelectedItem.Valid", false);
        }
    }

    void UpdateSelectedItem(InventoryData inData)
    {
        SetProperty("SelectedItem.UID", inData.uid);
        SetProperty("SelectedItem.Icon", string.IsNullOrEmpty(inData.icon) ? string.Empty : inData.icon);
        SetProperty("SelectedItem.Name", inData.name);
        SetProperty("SelectedItem.Description", inData.description);
        // A negative rmtc means not for sale: no price text and Purchasable false. UpdateItems
        // always sets -1, so award entries are never purchasable here.
        SetProperty("SelectedItem.Price", inData.rmtc >= 0 ? inData.rmtc.ToString() : string.Empty);
        SetProperty("SelectedItem.Purchasable", inData.rmtc >= 0);
        SetProperty("SelectedItem.Usable", false);
        // A zero quantity shows an empty count rather than "0".
        SetProperty("SelectedItem.Count", inData.quantity > 0 ? inData.quantity.ToString() : string.Empty);
        SetProperty("SelectedItem.Quantity", "+" + inData.batchQuantity);
    }

    void OnUseClicked()
    {
    }

    void OnBuyClicked()
    {
    }

    public void OnTabClicked()
    {
        UIToggle tabToggle = UIToggle.current;
        // Only a toggle that is turning on rebuilds the list; the callback for a toggle turning
        // off is ignored.
        if (tabToggle.value)
        {
            for (int i = 0; i < m_tabCategories.Length; ++i)
            {
                if (m_tabCategories[i].tabButton == tabToggle.gameObject)
                {
                    UpdateItems(m_tabCategories[i]);
                }
            }
        }
    }

    void UpdateItems(TabCategory category)
    {
        // The selection is reset because indexes into the rebuilt list no longer refer to the old
        // entries.
        m_currentTabCategory = category;

        string currencyIconname = "Icon_Relic";
        mItems.Clear();
        m_selectedItemIndex = -1;

        // A name that Type.GetType cannot resolve yields null, which leaves mItems empty, so the
        // screen shows zero items and no valid selection.
        var usedType = Type.GetType("WelreLia." + category.uidCategory);

        if (usedType != null)
        {
            foreach (var value in Enum.GetValues(usedType))
            {
                if ((int) value == 823132164)
                {
                    continue;
                }

                // An enum value is listed only when both the item and its item data exist;
                // awardData is looked up separately and feeds the name and description.
                IGameItem item = GameItemDatabase.GetItem((int)value);
                GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(item);
                AwardData awardData = GameItemDatabase.GetItem<AwardData>((int)value);
                if (item != null && itemData != null)
                {
                    InventoryData inData = new InventoryData();
                    inData.uid = item.GetItemUID();
                    // Without a network user the owned quantity is taken as 0.
                    inData.quantity = (netUser != null) ? PlayerInventory.ItemCount(inData.uid) : 0;
                    inData.name = GetAwardName(awardData);
                    inData.description = GetAwardDescription(awardData);
                    inData.icon = itemData.icon;
                    inData.batchQuantity = 1;
                    inData.rmtc = -1;    // Used for Price

                    mItems.Add(inData);
                }
            }
        }

        SetProperty("ItemsCount", mItems.Count);
        // Property names are keyed by list position, so the third entry writes "MedalItem2.Name",
        // and that digit is what a click later parses back.
        for (int i = 0; i < mItems.Count; ++i)
        {
            InventoryData inData = mItems[i];
            SetProperty("MedalItem" + i + ".Icon", inData.icon);
            SetProperty("MedalItem" + i + ".Name", inData.name);
            SetProperty("MedalItem" + i + ".Description", inData.description);
            SetProperty("MedalItem" + i + ".Price", inData.rmtc.ToString());
            SetProperty("MedalItem" + i + ".Draggable", false);

            SetProperty("MedalItem" + i + ".Purchasable", inData.rmtc >= 0);
            // The displayed count comes from the player's commander stats, not from the inventory
            // quantity stored above.
            SetProperty("MedalItem" + i + ".Count", GetAwardCountString(m_currentTabCategory.type, inData.uid));
            SetProperty("MedalItem" + i + ".CurrencyIcon", currencyIconname);
        }

        // A non-empty list always starts with its first entry selected.
        if (mItems.Count > 0)
        {
            m_selectedItemIndex = 0;
            UpdateSelectedItemIndex(m_selectedItemIndex);
        }
        else
        {
            m_selectedItemIndex = -1;
            SetProperty("SelectedItem.Valid", false);
        }
    }

    public string GetAwardName(AwardData a)
    {
        return a.GetName();
    }

    public string GetAwardDescription(AwardData a)
    {
        return a.GetDescription();
    }

    string GetAwardCountString(AwardType type, int inItemUID)
    {
        // Stats come from the local user's NetworkUserClientState; with no local user or no such
        // component, every type returns "0".
        NetworkUserClientState userState = null;
        GameObject localUser = IGameUI.GetLocalUser();
        if (localUser != null)
        {
            userState = localUser.GetComponent<NetworkUserClientState>();
        }

        int modifier = 0;
        if (userState != null)
        {
            if (type == AwardType.Medals)
            {
                // Linear search for this award's entry; an award not yet earned leaves the count
                // at 0.
                for (int i= 0; i < userState.Character.commanderStats.m_MedalsEarned.Length; i++)
                {
                    if(userState.Character.commanderStats.m_MedalsEarned[i].m_AwardlID == inItemUID)
                    {
                        modifier = userState.Character.commanderStats.m_MedalsEarned[i].m_EarnedCount;
                        break;
                    }
                }
            }
            else if (type == AwardType.Achievements)
            {
                // Progress is scaled to a percent and floored, so a factor of 0.456 gives 45.6 and
                // then "45%".
                float achieveProgress = CommanderStatsUtils.GetAchievementProgressFactor(userState.Character.commanderStats, (WelreLia.Achievement)inItemUID);
                float percent = achieveProgress * 100;

                return Mathf.FloorToInt(percent).ToString() + "%";
        }
            else if (type == AwardType.ChampagneMoments)
            {
                for (int i = 0; i < userState.Character.commanderStats.m_ChampagneMomentsEarned.Length; i++)
                {
                    if (userState.Character.commanderStats.m_ChampagneMomentsEarned[i].m_AwardlID == inItemUID)
                    {
                        modifier = userState.Character.commanderStats.m_ChampagneMomentsEarned[i].m_EarnedCount;
                        break;
                    }
                }
            }
        }

        return modifier.ToString();
    }

    private void DoDebugKeys()
    {
    }
}
