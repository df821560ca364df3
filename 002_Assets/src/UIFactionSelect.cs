/*
 * Runs the faction choice screen. Start sets up the close button for full screen, clears any
 * earlier faction, notifies every GameObject that the screen has content and switches the audio
 * mixer. Update then follows full-screen changes and, every frame, turns the faction balance value
 * from TUUIDataStore into queue-time labels and colours. Faction clicks count only while
 * ClientApplication reports the faction-select state; an accepted click dispatches a selection
 * event, fades to black and asks ClientApplication to select that faction. The factionSelected
 * property keeps two data-store visibility flags in line with the login and admin values.
 */
using Fabric;
using System;
using UnityEngine;

public class UIFactionSelect : MonoBehaviour
{
    /// <summary>
    /// Four inspector colours for the queue-time labels, ordered from the shortest wait to the
    /// longest.
    /// </summary>
    public Color QueueTimeLowColour;

    public Color QueueTimeMediumColour;

    public Color QueueTimeHighColour;

    public Color QueueTimeVeryHighColour;

    /// <summary>
    /// Gates the faction clicks and is kept in line with the client state by ClientStateChanged. It
    /// stays false until that callback reports FACTION_SELECT.
    /// </summary>
    private bool m_bFactionButtonsEnabled;

    private bool _factionSelected;

    private bool lastFullScreen;

    /// <summary>
    /// Every assignment, even of the same value, recomputes both flags. The selection panel is
    /// active only when nothing is selected and the user is logged in, and the spectate option only
    /// when nothing is selected and the user is an admin.
    /// </summary>
    private bool factionSelected
    {
        get
        {
            return this._factionSelected;
        }
        set
        {
            this._factionSelected = value;
            bool value2 = TUUIDataStore.instance.GetValue<bool>("Login.LoggedIn");
            TUUIDataStore.instance.SetValue<bool>("FactionSelect.Active", !value && value2);
            bool value3 = TUUIDataStore.instance.GetValue<bool>("Login.Admin");
            TUUIDataStore.instance.SetValue<bool>("FactionSelect.SpectateActive", !value && value3);
        }
    }

    private void Start()
    {
        // Both login fields feed the same refresh, so the flags follow a change in either without
        // a faction click. OnDestroy removes these listeners.
        TUUIDataStore.instance.AddListener<bool>("Login.LoggedIn", new TUUIDataStore.TUUIDataStoreField<bool>.OnValueChanged<bool>(this.RefreshFactionSelected));
        TUUIDataStore.instance.AddListener<bool>("Login.Admin", new TUUIDataStore.TUUIDataStoreField<bool>.OnValueChanged<bool>(this.RefreshFactionSelected));
        this.lastFullScreen = Screen.fullScreen;
        if (Screen.fullScreen)
        {
            TUUIDataStore.instance.SetValue<bool>("ShouldDisplayCloseButton", true);
        }
        else
        {
            TUUIDataStore.instance.SetValue<bool>("ShouldDisplayCloseButton", false);
        }
        // Assigning through the property publishes the flags for the current login state at once.
        this.factionSelected = false;
        UILoadingScreen.SetSelectedFaction(Faction.UNKNOWN);
        UILoadingScreen.SetLoadingScreenBot("NONE", null, BotRigType.RigA, Faction.UNKNOWN, "NONE", null);
        // Finds every GameObject in the scene and broadcasts to each one; objects without a
        // receiver are ignored.
        GameObject[] array = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        for (int i = 0; i < array.Length; i++)
        {
            array[i].BroadcastMessage("OnScreenHasContent", true, SendMessageOptions.DontRequireReceiver);
        }
        SwitchPresetData switchPresetData = new SwitchPresetData();
        switchPresetData._targetPreset = "Mixer_Hangar";
        AudioManager.PostEvent("DynamicMixer", ActionType.SwitchPreset, switchPresetData);
        AudioManager.SuspendMusic();
    }

    private void CheckPlayerNumbers()
    {
        int value = TUUIDataStore.instance.GetValue<int>("Login.FactionBalance");
        // For the balance value, 3 to 10 gives the Decepticon queue medium, 11 to 25 high and
        // above 25 very high, with the Autobot queue low in each case. The negative ranges mirror
        // this onto the Autobot side, and values from -2 to 2 hide the labels. For example, 12
        // gives low and high, and -4 gives medium and low.
        if (value > 2 && value < 11)
        {
            TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
            TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueLow));
            TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueMedium));
            TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeLowColour);
            TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeMediumColour);
        }
        else
        {
            if (value > 10 && value < 26)
            {
                TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
                TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueLow));
                TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueHigh));
                TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeLowColour);
                TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeHighColour);
            }
            else
            {
                if (value > 25)
                {
                    TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
                    TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueLow));
                    TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueVeryHigh));
                    TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeLowColour);
                    TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeVeryHighColour);
                }
                else
                {
                    if (value < -2 && value > -11)
                    {
                        TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
                        TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueMedium));
                        TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueLow));
                        TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeMediumColour);
                        TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeLowColour);
                    }
                    else
                    {
                        if (value < -10 && value > -26)
                        {
                            TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
                            TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueHigh));
                            TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueLow));
                            TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeHighColour);
                            TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeLowColour);
                        }
                        else
                        {
                            if (value < -25)
                            {
                                TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", true);
                                TUUIDataStore.instance.SetValue<string>("FactionSelect.AutobotQueueTime", TextManager.Text(TextID.UILoginQueueVeryHigh));
                                TUUIDataStore.instance.SetValue<string>("FactionSelect.DecepticonQueueTime", TextManager.Text(TextID.UILoginQueueLow));
                                TUUIDataStore.instance.SetValue<Color>("FactionSelect.AutobotQueueTimeColour", this.QueueTimeVeryHighColour);
                                TUUIDataStore.instance.SetValue<Color>("FactionSelect.DecepticonQueueTimeColour", this.QueueTimeLowColour);
                            }
                            else
                            {
                                TUUIDataStore.instance.SetValue<bool>("FactionSelect.QueueLabelsActive", false);
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        // Subscribes to a static delegate, and OnDisable removes this same handler again.
        ClientApplication.OnClientApplicationStateChanged = (ClientApplication.ClientApplicationStateChanged)Delegate.Combine(ClientApplication.OnClientApplicationStateChanged, new ClientApplication.ClientApplicationStateChanged(this.ClientStateChanged));
    }

    private void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged = (ClientApplication.ClientApplicationStateChanged)Delegate.Remove(ClientApplication.OnClientApplicationStateChanged, new ClientApplication.ClientApplicationStateChanged(this.ClientStateChanged));
    }

    private void OnDestroy()
    {
        TUUIDataStore.instance.RemoveListener<bool>("Login.LoggedIn", new TUUIDataStore.TUUIDataStoreField<bool>.OnValueChanged<bool>(this.RefreshFactionSelected));
        TUUIDataStore.instance.RemoveListener<bool>("Login.Admin", new TUUIDataStore.TUUIDataStoreField<bool>.OnValueChanged<bool>(this.RefreshFactionSelected));
    }

    private void RefreshFactionSelected(bool previousValue, bool currentValue)
    {
        // Assigning the property its own value reruns the setter, so the flags pick up new login
        // or admin values.
        this.factionSelected = this.factionSelected;
    }

    private void OnAutobotClick()
    {
        // Ignored unless the client state is faction select.
        if (this.m_bFactionButtonsEnabled)
        {
            EventDispatcher instance = EventDispatcher.instance;
            UIFactionSelect.TUUIEvent_FactionSelected tUUIEvent_FactionSelected = new UIFactionSelect.TUUIEvent_FactionSelected(Faction.AUTOBOT);
            instance.DispatchEvent(tUUIEvent_FactionSelected, true);
            // Marking a faction as selected clears the selection and spectate flags before the
            // fade and the request.
            this.factionSelected = true;
            this.OnFactionSelected(Faction.AUTOBOT);
        }
    }

    private void OnDecepticonClick()
    {
        if (this.m_bFactionButtonsEnabled)
        {
            EventDispatcher instance = EventDispatcher.instance;
            UIFactionSelect.TUUIEvent_FactionSelected tUUIEvent_FactionSelected = new UIFactionSelect.TUUIEvent_FactionSelected(Faction.DECEPTICON);
            instance.DispatchEvent(tUUIEvent_FactionSelected, true);
            this.factionSelected = true;
            this.OnFactionSelected(Faction.DECEPTICON);
        }
    }

    /// <summary>
    /// Spectating only clears the flags: no event is dispatched and the button gate is not checked.
    /// </summary>
    private void OnSpectatorClick()
    {
        this.factionSelected = true;
    }

    private void OnReturnedToFactionSelect()
    {
        // Returning brings the flags back according to the current login and admin state.
        this.factionSelected = false;
    }

    private void OnFactionSelected(Faction faction)
    {
        IGameUI.FadeToBlack(true, true, 0.25f);
        // Records the faction for the loading screen before the request is sent.
        UILoadingScreen.SetSelectedFaction(faction);
        if (ClientApplication.instance != null)
        {
            Logging.Logger.Info(UILog.UI_SCENES, new object[]
            {
                "Faction selected " + faction
            });
            // Both callbacks passed here are empty, so nothing on this screen runs when they are
            // invoked.
            ClientApplication.instance.FactionSelect(faction, delegate
            {
            }, delegate
            {
            });
        }
    }

    private void ClientStateChanged(ClientApplication.ClientState state)
    {
        if (state == ClientApplication.ClientState.FACTION_SELECT)
        {
            this.m_bFactionButtonsEnabled = true;
        }
        else
        {
            this.m_bFactionButtonsEnabled = false;
        }
    }

    private void Update()
    {
        // Writes the close-button flag only when full-screen mode changes, not every frame.
        if (Screen.fullScreen != this.lastFullScreen)
        {
            if (Screen.fullScreen)
            {
                TUUIDataStore.instance.SetValue<bool>("ShouldDisplayCloseButton", true);
            }
            else
            {
                TUUIDataStore.instance.SetValue<bool>("ShouldDisplayCloseButton", false);
            }
            this.lastFullScreen = Screen.fullScreen;
        }
        // Runs every frame, so the labels follow the balance value without a listener.
        this.CheckPlayerNumbers();
    }

    public void OnCloseClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Dispatched on an accepted faction click, carrying the chosen faction to the event's
    /// listeners.
    /// </summary>
    public class TUUIEvent_FactionSelected : TUUIEvent
    {
        public Faction faction;

        public TUUIEvent_FactionSelected(Faction srcFaction)
        {
            this.faction = srcFaction;
        }
    }
}
