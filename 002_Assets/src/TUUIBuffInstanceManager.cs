/*
 * Publishes the local player's personal buffs into UIDataStore slots 1 to 8 under the
 * "PersonalBuffs.Panel_OwnBuff" key prefix. UpdateModuleInfo sorts the buffs with highlighted ones
 * first, writes each slot's icon, colour, quantity, fill and highlight, records expiry times and
 * clears the remaining slots. Update then refreshes only FillAmount from those expiry times.
 * SetCurrentBotData finds the local user, its bot data and its control client one step per call,
 * retried on enable, on SelfSpawned and on every UpdateModuleInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIBuffInstanceManager : MonoBehaviour {
    public TUUIBuffManager buffManager;

    BotData currentBotData;

    List<BuffInfo> sortedList;

    GameObject localUser;
    PlayerControlClient playerControlClient;

    string category = "PersonalBuffs.Panel_OwnBuff";
    /// <summary>
    /// Indexed by slot number 1 to 8, so index 0 is never written.
    /// </summary>
    float[] expiryTimes = new float[10];

    void SetCurrentBotData(SelfSpawned aEvent)
    {
        SetCurrentBotData();
    }

    /// <summary>
    /// Each call resolves at most one missing reference and returns, so full setup can take up to
    /// three calls.
    /// </summary>
    void SetCurrentBotData()
    {
        if (!localUser)
        {
            localUser = IGameUI.GetLocalUser();
            return;
        }

        if (!currentBotData)
        {
            PlayerInterface pi = localUser.GetComponentInChildren<PlayerInterface>();
            if ( !pi )
                return;
            currentBotData = pi.GetBotData();
            return;
        }

        if(!playerControlClient)
        {
            playerControlClient = localUser.GetComponentInChildren(typeof(PlayerControlClient)) as PlayerControlClient;            
            return;
        }
    }

    void Start()
    {
        EventDispatcher.instance.AddEventListener<SelfSpawned>(this, new EventDispatcher.EventDelegate<SelfSpawned>(SetCurrentBotData));
    }

    void OnEnable()
    {
        SetCurrentBotData();
    }

    /// <summary>
    /// A new delegate for the same method is passed to remove the SelfSpawned listener that Start
    /// registered.
    /// </summary>
    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<SelfSpawned>(new EventDispatcher.EventDelegate<SelfSpawned>(SetCurrentBotData));
    }

    /// <summary>
    /// Returns true when any of the buff's tags equals any of the bot's self-highlight tags, and
    /// marks the buff highlighted. The break ends only the inner loop, so the remaining highlight
    /// tags are still checked.
    /// </summary>
    bool CheckHighlight(BuffInfo buff)
    {
        bool retVal = false;

        if (currentBotData)
        {
            foreach (string tagHighlight in currentBotData.m_BuffHighlightsSelf)
            {
                foreach (string buffTag in buff.m_Tags)
                {
                    if (buffTag == tagHighlight)
                    {
                        buff.m_SetHighlight = true;
                        retVal = true;
                        break;
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Highlighted buffs come first, then the rest, each group in its original order; buffs with no
    /// generic icon name are dropped. m_SetHighlight stays set on the buff objects once marked.
    /// </summary>
    List<BuffInfo> SortList(List<BuffInfo> originalList)
    {
        List<BuffInfo> newList = new List<BuffInfo>();

        // add these to the front of the list
        foreach (BuffInfo buff in originalList)
        {
            if (TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(buff.m_GenericIconGuid) && CheckHighlight(buff))
            {
                buff.m_SetHighlight = true;
                newList.Add(buff);
            }
        }
        foreach ( BuffInfo buff in originalList )
        {
            if (TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(buff.m_GenericIconGuid) && !buff.m_SetHighlight)
            {
                newList.Add(buff);
            }
        }

        return newList;
    }

    /// <summary>
    /// Deactivates and blanks slots index through 9; slot 9 is cleared even though filling stops at
    /// 8.
    /// </summary>
    void ClearModules ( int index, int previousCount )
    {
        for (int i = index; i < 10; ++i )
        {
            int newSlotIndex = i;
            UIDataStore.instance.SetValue<bool>(category + newSlotIndex + ".IsActive", false);
            UIDataStore.instance.SetValue<string>(category + newSlotIndex + ".Icon", string.Empty);
            UIDataStore.instance.SetValue<string>(category + newSlotIndex + ".Quantity", string.Empty);
            UIDataStore.instance.SetValue<float>(category + newSlotIndex + ".FillAmount", 0.0f);
        }
    }

    public void UpdateModuleInfo()
    {
        SetCurrentBotData();
        ModuleInfo moduleInfo = buffManager.moduleInfo;
        // With no buff data, every slot from 1 up is cleared.
        if(moduleInfo == null || moduleInfo.m_Buffs == null)
        {
            ClearModules(1, 8);
            return;
        }
        sortedList = SortList(moduleInfo.m_Buffs);
        int lastCount = sortedList.Count;
        lastCount = (lastCount < 8) ? lastCount : 8;
        int moduleIndex = 1;

        // Slots are filled only when the control client reports the player outside the inner base.
        // If the client is not yet found, the value defaults to true, so nothing is filled and
        // every slot is cleared.
        bool isInnerBase = (playerControlClient != null) ? playerControlClient.IsInInnerBase() : true;
        // hack: remove buffs while player is in inner base
        if ( !isInnerBase ) {
            foreach ( BuffInfo module in sortedList )
            {
                int currentIndex = moduleIndex;
                // For example, 5 seconds left of an original 20 gives a fill of 0.25.
                float fillAlpha = module.m_RemainingDuration / module.m_OriginalDuration;
                string quantity = (module.m_StackSize > 1) ? module.m_StackSize.ToString() : string.Empty;

                // Stored as an absolute time so Update can recompute the remaining time each frame
                // without new buff data.
                expiryTimes[currentIndex] = Time.time + module.m_RemainingDuration;

                UIDataStore.instance.SetValue<bool>(category + currentIndex + ".IsActive", true);
                UIDataStore.instance.SetValue<string>(category + currentIndex + ".Icon", TUUIBuffManager.m_BuffIconGenericNamesMapping[module.m_GenericIconGuid]);
                UIDataStore.instance.SetValue<Color>(category + currentIndex + ".IconColor", TUUIBuffManager.m_BuffIconGenericColorMapping[module.m_GenericIconGuid]);
                UIDataStore.instance.SetValue<string>(category + currentIndex + ".Quantity", quantity);
                UIDataStore.instance.SetValue<float>(category + currentIndex + ".FillAmount", fillAlpha);
                UIDataStore.instance.SetValue<bool>(category + currentIndex + ".ShowHighlight", module.m_SetHighlight);

                ++moduleIndex;
                // Filling stops after slot 8, and the ClearModules call below blanks every slot
                // from the next free one.
                if(moduleIndex > 8)
                    break;
            }
        }
        ClearModules(moduleIndex, lastCount);
    }

    void Update()
    {
        ModuleInfo moduleInfo = buffManager.moduleInfo;
        if(moduleInfo == null)
            return;

        int moduleIndex = 1;

        if(sortedList == null)
            return;

        int lastCount = sortedList.Count;
        lastCount = (lastCount < 8) ? lastCount : 8;

        foreach(BuffInfo module in sortedList)
        {
            int currentIndex = moduleIndex;
            // Fills are written for the first up to eight sorted buffs. If the remaining time
            // exceeds the original duration, the original duration is raised so the fill tops out
            // at 1.
            float remainingDuration = expiryTimes[currentIndex] - Time.time;
            if(remainingDuration > module.m_OriginalDuration)
                module.m_OriginalDuration = remainingDuration;

            float fillAlpha = remainingDuration / module.m_OriginalDuration;
            UIDataStore.instance.SetValue<float>(category + currentIndex + ".FillAmount", fillAlpha);

            ++moduleIndex;
            if(moduleIndex > 8)
                break;
        }
    }
}
