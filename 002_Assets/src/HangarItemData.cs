/*
 * Carries the display data for one hangar item, usable under three alias names through the global
 * usings, with -1 marking numeric fields never filled. GetFormattedDuration turns duration, a
 * count of seconds, into localized text, and GetItemType maps the section type derived from uid to
 * a localized label. Two subclasses add colour and free-item fields, or a required level, core
 * category and weapon list.
 */
global using PresentationInventoryItem = HangarItemData;
global using LoadoutItemData = HangarItemData;
global using InventoryData = HangarItemData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HangarItemData
{
    public string name;
    public string description;
    public string icon;
    public int recipeType;
    public AbilityCategory abilityCategory;
    public int uid = -1;
    public int rmtc = -1;
    public int energon = -1;
    public int quantity = -1;
    public int batchQuantity = -1;
    public int time = -1;
    public bool isAvailable = true;
    public int discount = -1;
    public int duration = -1;

    public string GetFormattedDuration()
    {
        // Only the hours component (0 to 23) is tested first: 7200 gives Hours 2 and the plural
        // hours text, while 90000 (one day and one hour) gives Hours 1 and the singular text.
        TimeSpan durationSpan = new TimeSpan(0, 0, duration);
        if (durationSpan.Hours != 0)
        {
            if (durationSpan.Hours == 1)
            {
                return string.Format(TextManager.Text(TextID.UIHangarTimeHour), durationSpan.Hours);
            }
            return string.Format(TextManager.Text(TextID.UIHangarTimeHours), durationSpan.Hours);
        }

        // Reached only when the hours component is zero; for example 86400 gives Days 1 and 172800
        // gives Days 2.
        if (durationSpan.Days != 0)
        {
            if (durationSpan.Days == 1)
            {
                return string.Format(TextManager.Text(TextID.UIHangarTimeDay), durationSpan.Days);
            }
            return string.Format(TextManager.Text(TextID.UIHangarTimeDays), durationSpan.Days);
        }

        // Anything under an hour, including the default -1, ends here as the number 0, two spaces
        // and the singular hour text.
        return string.Concat(0, "  ", TextManager.Text(TextID.UIHangarTimeHour));
    }

    public string GetItemType()
    {
        Type sectionType = WelreLia.UidUtils.GetUidSectionType(uid);
        if (sectionType == typeof(WelreLia.Consumable))
        {
            return TextManager.Text(TextID.UIHangarConsumableItemType);
        }
        if (sectionType == typeof(WelreLia.PowerCores))
        {
            return TextManager.Text(TextID.UIHangarPowerCoreItemType);
        }
        if (sectionType == typeof(WelreLia.Booster))
        {
            return TextManager.Text(TextID.UIHangarBoosterItemType);
        }
        return string.Empty;
    }
}

public class HangarColoredItemData : HangarItemData
{
    public Color colorA;
    public Color colorB;
    public bool isFree;
}

public class HangarPowerCoreItemData : HangarItemData
{
    public int levelRequired;
    public PowerCoreData.PowerCoreCategory category;
    public List<WelreLia.WeaponId> weaponUIDs;
}
