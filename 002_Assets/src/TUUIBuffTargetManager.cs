/*
 * Shows up to three buffs of the current target in data-bound slots 1 to 3 and drains their fill
 * bars. Each frame, Update reads the target and recomputes each slot's fill from stored expiry
 * times. Every half second it fetches the target's module info and calls UpdateModuleInfo, which
 * sorts the buffs and writes the slot bindings. Sorting keeps only buffs whose generic icon key is
 * in TUUIBuffManager's static table and puts buffs with a highlight tag first. The tags come from
 * bot data refreshed on each bot change and depend on whether the target shares the local player's
 * faction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Buff = BuffDataContainer;

public class TUUIBuffTargetManager : MonoBehaviour
{
    public TUUIBuffManager buffManager;

    public TUUIProxyHUDManager componentProxyHUDManager;

    public Transform assets1;
    public Transform assets2;
    public Transform assets3;

    private float nextUpdateTime;
    private GameObject localPlayer;

    private UIModuleInfo targetModuleInfo;
    private UITargetInfo targetInfo;

    private string category = "TargetBuffs.Panel_TargetBuff";
    /// <summary>
    /// Indexed by slot numbers 1 to 3; index 0 is never used, so the length of 4 caps the display
    /// at three buffs.
    /// </summary>
    private float[] expiryTimes = new float[4];
    /// <summary>
    /// Largest duration seen for each slot, used as the fill denominator; reset to zero when the
    /// slot's buff runs out.
    /// </summary>
    private float[] originalDurations = new float[4];

    /// <summary>
    /// Assigned only by UpdateModuleInfo, which runs right after every assignment of
    /// targetModuleInfo, so it is set whenever targetModuleInfo is non-null.
    /// </summary>
    private List<Buff> sortedList;

    private BotData currentBotData;

    void SetCurrentBotData(PlayerBotChangedEventArg e)
    {
        SetCurrentBotData();
    }

    void SetCurrentBotData()
    {
        localPlayer = PlayerControlClient.localPlayer;
        if (localPlayer != null)
        {
            PlayerInterface playerInterface = localPlayer.GetComponent<PlayerInterface>();
            currentBotData = playerInterface.GetBotData();
        }
    }

    void Start()
    {
        SetCurrentBotData();
        EventDispatcher.instance.AddEventListener<PlayerBotChangedEventArg>(this, SetCurrentBotData);
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<PlayerBotChangedEventArg>(SetCurrentBotData);
    }

    /// <summary>
    /// Returns the ally tags when the target and local player share a faction and the enemy tags
    /// otherwise. Returns null when no bot data is loaded.
    /// </summary>
    string[] GetHighlightType()
    {
        Faction buffFaction = FactionProvider.GetFaction(targetInfo.m_Object, true);
        Faction localPlayerFaction = FactionProvider.GetFaction(localPlayer, true);

        if (currentBotData != null)
        {
            if (buffFaction == localPlayerFaction)
            {
                return currentBotData.m_BuffHighlightsAllies;
            }
            else
            {
                return currentBotData.m_BuffHighlightsEnemies;
            }
        }
        return null;
    }

    /// <summary>
    /// True when any buff tag equals any highlight tag. It also sets m_SetHighlight on the buff,
    /// which SortList's second pass reads.
    /// </summary>
    bool CheckHighlight(Buff buff)
    {
        bool check = false;

        string[] highlightType = GetHighlightType();
        if (highlightType == null)
        {
            return check;
        }
        foreach (var type in highlightType)
        {
            foreach (string t in buff.m_Tags)
            {
                if (t == type)
                {
                    buff.m_SetHighlight = true;
                    check = true;
                    break;
                }
            }
        }
        return check;
    }

    /// <summary>
    /// Two passes keep list order within each group, highlighted buffs first: [A, B(highlighted),
    /// C] becomes [B, A, C]. Buffs without a generic icon key are left out.
    /// </summary>
    List<Buff> SortList(List<Buff> toSortList)
    {
        List<Buff> tempList = new List<Buff>();
        foreach (Buff buff in toSortList)
        {
			if(TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(buff.m_GenericIconGuid))
			{ 
				bool check = CheckHighlight(buff);
				if (check)
				{
					buff.m_SetHighlight = true;
                    tempList.Add(buff);
				}
			}
        }
        foreach (Buff otherBuff in toSortList)
        {
			if(TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(otherBuff.m_GenericIconGuid))
			{
				if (!otherBuff.m_SetHighlight)
				{
					tempList.Add(otherBuff);
				}
			}
        }
        return tempList;
    }

    /// <summary>
    /// Slot numbers other than 2 or 3 fall back to assets1. Buffs from the local player are drawn
    /// at 1.2 times size.
    /// </summary>
    void SetScale(int layerNum, Buff buff)
    {
        Transform buffTransform = assets1;
        switch (layerNum)
        {
            case 1:
                buffTransform = assets1;
                break;
            case 2:
                buffTransform = assets2;
                break;
            case 3:
                buffTransform = assets3;
                break;
        }
        if (buff.m_Source == localPlayer)
        {
            buffTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            buffTransform.localScale = Vector3.one;
        }
    }

    public void UpdateModuleInfo()
    {
        if (targetModuleInfo == null || targetModuleInfo.m_Buffs == null)
        {
            sortedList = new List<Buff>();
        }
        else
        {
            sortedList = SortList(targetModuleInfo.m_Buffs);
        }
        int num = 1;
        foreach (Buff buff in sortedList)
        {
            if (num < expiryTimes.Length)
            {
                // The initial fill is remaining over original duration, so 4 s left of 10 s gives
                // 0.4; expiryTimes lets Update keep draining it between refreshes.
                float buffFillAmount = buff.m_RemainingDuration / buff.m_OriginalDuration;
                expiryTimes[num] = Time.time + buff.m_RemainingDuration;
                DataBindingManager.instance.SetValue<bool>(category + num + ".IsActive", true);
				DataBindingManager.instance.SetValue<string>(category + num + ".Icon", TUUIBuffManager.m_BuffIconGenericNamesMapping[buff.m_GenericIconGuid]);
				DataBindingManager.instance.SetValue<Color>(category + num + ".IconColor", TUUIBuffManager.m_BuffIconGenericColorMapping[buff.m_GenericIconGuid]);
                string quantity = string.Empty;
                if (buff.m_StackSize > 1)
                {
                    quantity = buff.m_StackSize.ToString();
                }
                DataBindingManager.instance.SetValue<string>(category + num + ".Quantity", quantity);
                DataBindingManager.instance.SetValue<float>(category + num + ".FillAmount", buffFillAmount);
                DataBindingManager.instance.SetValue<bool>(category + num + ".ShowHighlight", buff.m_SetHighlight);
                SetScale(num, buff);
            }
            num++;
        }
        // Resets every slot from the first unfilled one through slot 4; for example, two buffs
        // leave num at 3, so slots 3 and 4 are reset.
        for (int i = num; i < expiryTimes.Length + 1; i++)
        {
            DataBindingManager.instance.SetValue<bool>(category + i + ".IsActive", false);
            DataBindingManager.instance.SetValue<string>(category + i + ".Icon", string.Empty);
            DataBindingManager.instance.SetValue<string>(category + i + ".Quantity", string.Empty);
            DataBindingManager.instance.SetValue<float>(category + i + ".FillAmount", 0);
        }
    }

    void Update()
    {
        targetInfo = componentProxyHUDManager.currentUITargetInfo;
        // With no target object, all slots are cleared every frame and the half-second fetch is
        // skipped.
        if (!targetInfo.m_Object)
        {
            targetModuleInfo = null;
            UpdateModuleInfo();
            return;
        }

        int num = 1;
        if (targetModuleInfo != null)
        {
            foreach (Buff buff in sortedList)
            {
                if(TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(buff.m_GenericIconGuid))
				{ 
					if (num < expiryTimes.Length)
					{
						float fillAmount = expiryTimes[num] - Time.time;
						// The denominator is the larger of time left and original duration, and
						// the slot keeps its maximum, so the fill stays at or below one even if a
						// refresh extended the buff.
						float originalDuration = fillAmount > buff.m_OriginalDuration ? fillAmount : buff.m_OriginalDuration;
						if (originalDuration > originalDurations[num])
						{
							originalDurations[num] = originalDuration;
						}
						float buffFillAmount = fillAmount / originalDurations[num];
						DataBindingManager.instance.SetValue<float>(category + num + ".FillAmount", buffFillAmount);
						// Clearing the maximum lets the next buff in this slot start from its own
						// duration.
						if (fillAmount <= 0)
						{
							originalDurations[num] = 0;
						}
					}
					num++;
				}
			}
        }

        if (Time.time < nextUpdateTime)
            return;

        nextUpdateTime = Time.time + 0.5f;

        targetModuleInfo = IGameUI.GetUITargetModuleInfo(targetInfo.m_Object);
        UpdateModuleInfo();
    }
}
