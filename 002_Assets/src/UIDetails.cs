/*
 * Side panel that shows the stats of the bot chosen in the garage. Each frame it reads the
 * selected bot index and UID from TUUIDataStore. Only when the index changes does it load that
 * bot's BotData, publish three rounded ratings as scene properties and pass the six raw scores to
 * a StatsMeshGenerator. It also plays open and close sounds for its own panel and can open a video
 * popup for the selected bot.
 */
using System.Runtime.CompilerServices;
using Jboy;
using System;
using UnityEngine;

public class UIDetails : TUUIBaseScene
{
    public GameObject m_statsobj;

    /// <summary>
    /// Starts at -1, so the first poll that returns a real index differs from it and fills the
    /// panel.
    /// </summary>
    private int m_nBotIndex = -1;

    private WelreLia.Bot m_selectedBotUID = WelreLia.Bot.A001;

    private void Awake()
    {
        // The open listener is added in Awake and the close listener in InternalStart;
        // InternalOnDestroy removes both.
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnOpen>(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnOpen>(this.TUUIEventHandler_TUUIEvent_OnOpen));
    }

    protected override void InternalStart()
    {
        UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Details);
        HangarLogicHandler.SetStatWidgetTooltipData();
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
    }

    protected override void InternalOnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnOpen>(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnOpen>(this.TUUIEventHandler_TUUIEvent_OnOpen));
    }

    private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIScene.TUUIEvent_OnOpen openEvent)
    {
        // Open events arrive for any scene, and only the one naming this panel's GameObject plays
        // the sound.
        if (openEvent.gameObject == base.gameObject)
        {
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Open");
        }
    }

    private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose closeEvent)
    {
        if (closeEvent.gameObject == base.gameObject)
        {
            AudioManager.PostEvent("GUI/Hangar/SidePanel_Close");
        }
    }

    protected override void InternalUpdate()
    {
        if (TUUIRoot.instance != null)
        {
            if (TUUIRoot.instance)
            {
                int value = TUUIDataStore.instance.GetValue<int>("Garage.SelectedBot.Index");
                WelreLia.Bot value2 = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
                // Only the index is compared, so a UID change under the same index does not
                // refresh the panel.
                if (this.m_nBotIndex != value)
                {
                    this.m_nBotIndex = value;
                    this.m_selectedBotUID = value2;
                    this.SetBotInfo();
                }
            }
        }
    }

    private void SetBotInfo()
    {
        if (this.m_statsobj != null)
        {
            StatsMeshGenerator component = this.m_statsobj.GetComponent<StatsMeshGenerator>();
            if (component != null)
            {
                BotData item = GameItemDatabase.GetItem<BotData>((int)this.m_selectedBotUID);
                if (item != null)
                {
                    float m_OA_Score = item.m_OA_Score;
                    float m_OS_Score = item.m_OS_Score;
                    float m_UA_Score = item.m_UA_Score;
                    float m_US_Score = item.m_US_Score;
                    float m_DA_Score = item.m_DA_Score;
                    float m_DS_Score = item.m_DS_Score;
                    // Each rating adds two scores, multiplies by 5 and rounds to the nearest
                    // integer. For example, OA 0.6 and OS 0.8 give (0.6 + 0.8) × 5 = 7, shown as
                    // "7".
                    int num = Mathf.RoundToInt((m_OA_Score + m_OS_Score) * 5f);
                    int num2 = Mathf.RoundToInt((m_DA_Score + m_DS_Score) * 5f);
                    int num3 = Mathf.RoundToInt((m_UA_Score + m_US_Score) * 5f);
                    this.SetProperty<string>("OutOf10.Offensive", num.ToString(), false);
                    this.SetProperty<string>("OutOf10.Defensive", num2.ToString(), false);
                    this.SetProperty<string>("OutOf10.Utility", num3.ToString(), false);
                    // Arguments go in the order OA, OS, UA, US, DA, DS, which differs from the
                    // offensive, defensive, utility order of the labels above.
                    component.SetStats(m_OA_Score, m_OS_Score, m_UA_Score, m_US_Score, m_DA_Score, m_DS_Score);
                }
            }
        }
    }

    public void StartVideo()
    {
        // Reads the UID fresh from the data store rather than from the cached field. The enum name
        // of that UID is passed as the popup's first argument.
        WelreLia.Bot value = TUUIDataStore.instance.GetValue<WelreLia.Bot>("Garage.SelectedBot.UID");
        BotData item = GameItemDatabase.GetItem<BotData>((int)value);
        UIPopupHelper.ShowVideoPopup(value.ToString(), item.LocalisedNameTextID, false);
    }
}
