/*
 * Collects display entries for active buffs into a list, and is also reachable under the aliases
 * UIModuleInfo and ModuleInfo. Each AddEntry call builds one new BuffDataContainer and appends it,
 * without checking for duplicates.
 */
global using UIModuleInfo = BuffDataCollection;
global using ModuleInfo = BuffDataCollection;
using System.Collections.Generic;
using UnityEngine;

public class BuffDataCollection
{
    public List<BuffDataContainer> m_Buffs = new List<BuffDataContainer>();

    /// <summary>
    /// Mixes two sources: remaining duration, stack size and module guid come from the live
    /// effectState, while the original duration comes from the duration argument. For example,
    /// duration 10 with 4 seconds left gives 10 and 4. The isMISC flag is stored as m_IsPassive.
    /// </summary>
    public void AddEntry(GameObject source, TextID name, TextID description, TextID category, TextID shortCategory, int iconGuid, int genericIconGuid, float duration, ModuleEffectState effectState, string[] tags, bool isMISC)
    {
        BuffDataContainer addTo = new BuffDataContainer();
        addTo.m_IconGuid = iconGuid;
        addTo.m_GenericIconGuid = genericIconGuid;
        addTo.m_ModuleGuid = effectState.m_ModuleGuid;
        addTo.m_RemainingDuration = effectState.m_RemainingDuration;
        addTo.m_OriginalDuration = duration;
        addTo.m_StackSize = effectState.m_CurrentStackSize;
        addTo.m_Name = name;
        addTo.m_Description = description;
        addTo.m_Category = category;
        addTo.m_ShortCategory = shortCategory;
        addTo.m_IsPassive = isMISC;
        addTo.m_Tags = tags;
        addTo.m_Source = source;
        m_Buffs.Add(addTo);
    }
}
