/*
 * Runs the pause-menu options screen. Each tab (controls, graphics, audio, chat, HUD) keeps its
 * pending edits in scene properties or dropdown values, and a per-tab changed flag records whether
 * they differ from what OptionsManager, QualitySettings, Screen or AudioSettings currently hold.
 * InternalUpdate enables the Apply button whenever any flag, or the key-binding panel, has pending
 * edits. Apply writes only the flagged tabs back and then recomputes their flags. Resolution
 * changes, closing with unsaved edits and resetting a tab to defaults each run a coroutine that
 * waits on a two-button confirmation box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = Logging.Logger;

public class UIOptions : TUUIBaseScene
{
    /// <summary>
    /// Pairs the display text of an unhide-chat dropdown entry with its enum value; a selection is
    /// turned back into a setting by matching the dropdown's current text against name.
    /// </summary>
    [Serializable]
    private class UnhideChatItem
    {
        public string name;

        public TUUIChat.autoReveal type = TUUIChat.autoReveal.anyTab;

        public UnhideChatItem(string _name, TUUIChat.autoReveal _type)
        {
            name = _name;
            type = _type;
        }
    }

    /// <summary>
    /// Pairs the display text of an autohide-chat dropdown entry with its timeout enum value,
    /// matched by name in the same way as UnhideChatItem.
    /// </summary>
    [Serializable]
    private class AutoHideChatItem
    {
        public string name;

        public TUUIChat.AutohideChatTimes type = TUUIChat.AutohideChatTimes.TEN_SECONDS;

        public AutoHideChatItem(string _name, TUUIChat.AutohideChatTimes _type)
        {
            name = _name;
            type = _type;
        }
    }

    /// <summary>
    /// Seconds the resolution confirmation box waits before the old resolution is restored; also
    /// used as the first countdown number shown in the box.
    /// </summary>
    private const float RESOLUTION_REVERT_TIME = 15f;

    private GroupingUserClient groupingUser;

    private bool useGroupingExitMapPopup;

    [SerializeField]
    private TUUIPopupList qualityDropDownList;

    [SerializeField]
    private TUUIPopupList resolutionDropDownList;

    [SerializeField]
    private TUUIPopupList AutohideChatDropDownList;

    [SerializeField]
    private List<AutoHideChatItem> AutoHideChatItems;

    [SerializeField]
    private TUUIPopupList UnhideChatDropDownList;

    [SerializeField]
    private List<UnhideChatItem> UnhideChatItems;

    [SerializeField]
    private TUUIPopupList AudioSpeakerDropDownList;

    public UIKeyBindings keyBindingPanel;

    private bool m_IsFullScreen;

    /// <summary>
    /// Resolutions reported by Screen.resolutions; entry i lines up with m_screenResolutions[i] and
    /// with item i of the resolution dropdown.
    /// </summary>
    private Resolution[] m_resolutions;

    public string[] m_screenResolutions;

    /// <summary>
    /// Index into m_resolutions of the resolution in use. A confirmed change overwrites it; a
    /// declined or timed-out change restores this entry. -1 turns off the resolution part of
    /// UpdateGraphicsChanged.
    /// </summary>
    private int m_currentResolutionIndex = -1;

    /// <summary>
    /// Applied quality level, used directly as an index into qualityItems and the quality dropdown
    /// items, so it must lie between 0 and 5.
    /// </summary>
    private int m_currentQualityLevel = -1;

    /// <summary>
    /// Dropdown labels in quality-level order: entry i is the text shown for QualitySettings level
    /// i.
    /// </summary>
    private TextID[] qualityItems = new TextID[6]
    {
        TextID.OptionsGraphicsQualityVeryLow,
        TextID.OptionsGraphicsQualityLow,
        TextID.OptionsGraphicsQualityMedium,
        TextID.OptionsGraphicsQualityHigh,
        TextID.OptionsGraphicsQualityVeryHigh,
        TextID.OptionsGraphicsQualityUltra
    };

    private AutoHideChatItem m_currentChatAutohide;

    private UnhideChatItem m_currentChatUnhide;

    private bool controlsChanged;

    private bool graphicsChanged;

    private bool audioChanged;

    private bool chatChanged;

    private bool hudChanged;

    /// <summary>
    /// Speaker modes in the same order as the speaker dropdown items; an item's index in the
    /// dropdown selects the mode here, so both lists must keep the same order and length.
    /// </summary>
    private AudioSpeakerMode[] speakerModeList = new AudioSpeakerMode[5]
    {
        AudioSpeakerMode.Mono,
        AudioSpeakerMode.Stereo,
        AudioSpeakerMode.Quad,
        AudioSpeakerMode.Mode5point1,
        AudioSpeakerMode.Mode7point1
    };

    /// <summary>
    /// Runs before InternalStart, so the chat item lists, the resolution list and the FullScreen
    /// property are ready before the Init methods read them.
    /// </summary>
    private void Awake()
    {
        m_cleanCategory = false;
        m_currentQualityLevel = QualitySettings.GetQualityLevel();
        InitAutohideDropDownList();
        InitUnhideDropDownList();
        SetProperty("IsStandalone", value: false);
        // m_IsFullScreen is only read from Screen.fullScreen after this call, so inside
        // InitScreenResolutions it still holds its default of false.
        InitScreenResolutions();
        SetProperty("IsStandalone", value: true);
        m_IsFullScreen = Screen.fullScreen;
        SetProperty("FullScreen", m_IsFullScreen);
    }

    protected override void InternalStart()
    {
        InitControls();
        InitGraphics();
        InitAudio();
        InitChat();
        InitHud();
    }

    /// <summary>
    /// Recomputed every frame so the Apply button follows both this screen's flags and the
    /// key-binding panel's own pending state.
    /// </summary>
    protected override void InternalUpdate()
    {
        SetProperty("ApplyButton.Enabled", keyBindingPanel.CanApply() || controlsChanged || graphicsChanged || audioChanged || chatChanged || hudChanged);
    }

    protected override void InternalOnDestroy()
    {
        IGameUI.OnSettingsMenuClosed();
    }

    /// <summary>
    /// Copies stored control settings into properties, then compares them back so controlsChanged
    /// starts out false.
    /// </summary>
    private void InitControls()
    {
        InitMouseSensitivity();
        SetProperty("MouseInverted", OptionsManager.GetCameraInvertYAxis());
        SetProperty("SteerWithMouse", OptionsManager.GetIsVehicleControlMouse());
        UpdateControlsChanged();
    }

    /// <summary>
    /// Sensitivity is stored in 0.1–1 but shown scaled by 10, and the slider holds its 0–1 position
    /// within that range. For example 0.4 shows "4.0" and puts the slider at (0.4 - 0.1) / 0.9 ≈
    /// 0.333.
    /// </summary>
    private void InitMouseSensitivity()
    {
        float cameraSensitivity = OptionsManager.GetCameraSensitivity();
        SetProperty("MouseSensitivity", cameraSensitivity);
        SetProperty("MouseSensitivityStr", (cameraSensitivity * 10f).ToString("0.0"));
        SetProperty("MouseSensitivitySld", Mathf.InverseLerp(0.1f, 1f, cameraSensitivity));
    }

    /// <summary>
    /// UIProgressBar.current is the slider raising this callback; without one there is no value to
    /// read.
    /// </summary>
    public void OnSliderChange_MouseSensitivity()
    {
        if (UIProgressBar.current != null)
        {
            float value = UIProgressBar.current.value;
            SetProperty("MouseSensitivitySld", value, true);
            // Snaps the slider to ten steps of 0.1. For example slider 0.3 gives Lerp 3.7, rounded
            // to 4, times 0.1 is 0.4, shown as "4.0".
            float num = Mathf.Round(Mathf.Lerp(1f, 10f, value)) * 0.1f;
            SetProperty("MouseSensitivity", num, true);
            SetProperty("MouseSensitivityStr", (num * 10f).ToString("0.0"));
            UpdateControlsChanged();
        }
    }

    /// <summary>
    /// The same handler serves both toggle buttons; a button whose GameObject name contains "Off"
    /// sets false, any other sets true. The other toggle handlers below follow this rule.
    /// </summary>
    public void OnMouseInvertClicked(GameObject go)
    {
        SetProperty("MouseInverted", (!go.name.Contains("Off")) ? true : false);
        UpdateControlsChanged();
    }

    public void OnSteerWithKeyboardClicked()
    {
        OnSteerWithMouseClicked(state: false);
    }

    public void OnSteerWithMouseClicked()
    {
        OnSteerWithMouseClicked(state: true);
    }

    private void OnSteerWithMouseClicked(bool state = true)
    {
        SetProperty("SteerWithMouse", state);
        UpdateControlsChanged();
    }

    /// <summary>
    /// Sensitivity counts as changed only at 0.05 or more apart, half of the 0.1 slider step, so
    /// float rounding between stored and shown values does not keep Apply enabled.
    /// </summary>
    private void UpdateControlsChanged()
    {
        controlsChanged = Mathf.Abs(OptionsManager.GetCameraSensitivity() - GetProperty<float>("MouseSensitivity")) >= 0.05 || OptionsManager.GetCameraInvertYAxis() != GetProperty<bool>("MouseInverted") || OptionsManager.GetIsVehicleControlMouse() != GetProperty<bool>("SteerWithMouse");
    }

    /// <summary>
    /// Writes straight to OptionsManager, then recomputes the flag, which becomes false because
    /// stored and shown values now match.
    /// </summary>
    private void ApplyControls()
    {
        OptionsManager.SetCameraSensitivity(GetProperty<float>("MouseSensitivity"));
        OptionsManager.SetCameraInvertYAxis(GetProperty<bool>("MouseInverted"));
        OptionsManager.SetIsVehicleControlMouse(GetProperty<bool>("SteerWithMouse"));
        UpdateControlsChanged();
    }

    /// <summary>
    /// Defaults are sensitivity 0.5 (slider ≈ 0.444, text "5.0"), no Y inversion and mouse
    /// steering, applied at once rather than left pending.
    /// </summary>
    private void ResetControls()
    {
        SetProperty("MouseSensitivity", 0.5f);
        SetProperty("MouseSensitivitySld", Mathf.InverseLerp(0.1f, 1f, 0.5f));
        SetProperty("MouseSensitivityStr", 5f.ToString("0.0"));
        SetProperty("MouseInverted", value: false);
        SetProperty("SteerWithMouse", value: true);
        ApplyControls();
    }

    /// <summary>
    /// Rebuilds the quality dropdown from scratch so the localized "recommended" suffix lands on
    /// the level AutoQualitySettings guesses. For example a guess of 3 appends the suffix to the
    /// High label only. Because item texts include that suffix, selections are always compared by
    /// index, never by label text.
    /// </summary>
    private void InitGraphics()
    {
        int num = AutoQualitySettings.GuessAppropriateQuality();
        string text = " (" + TextManager.Text(TextID.OptionsGraphicsRecommendedLabel) + ")";
        qualityDropDownList.items.Clear();
        for (int i = 0; i < qualityItems.Length; i++)
        {
            string text2 = TextManager.Text(qualityItems[i]);
            if (i == num)
            {
                text2 += text;
            }
            qualityDropDownList.items.Add(text2);
        }
        // Selects the applied level by index, so m_currentQualityLevel must be a valid item index.
        qualityDropDownList.value = qualityDropDownList.items[m_currentQualityLevel];
        UpdateGraphicsChanged();
    }

    public void OnQualitySelectionChanged()
    {
        UpdateGraphicsChanged();
    }

    /// <summary>
    /// Maps the selected text back to a level through its position in the list, then applies it and
    /// stores it as an explicit preference.
    /// </summary>
    private void OnQualityApplyClicked()
    {
        int num = qualityDropDownList.items.IndexOf(qualityDropDownList.value);
        if (num != m_currentQualityLevel)
        {
            QualitySettings.SetQualityLevel(num);
            AutoQualitySettings.SaveQualityAsPreference();
            m_currentQualityLevel = num;
        }
    }

    /// <summary>
    /// Unlike a dropdown choice, this applies the guessed level immediately and clears the stored
    /// preference instead of saving one.
    /// </summary>
    public void AutoDetectGraphicsClicked()
    {
        int num = AutoQualitySettings.GuessAppropriateQuality();
        QualitySettings.SetQualityLevel(num);
        m_currentQualityLevel = num;
        qualityDropDownList.value = qualityDropDownList.items[num];
        AutoQualitySettings.ClearQualityPreference();
    }

    /// <summary>
    /// Registers OnResolutionSelectionChange on the list's onChange so each new selection updates
    /// graphicsChanged.
    /// </summary>
    private void SetupResolutionDropDown(List<string> myItems, int CurItemIndex = 0)
    {
        resolutionDropDownList.items = myItems;
        resolutionDropDownList.value = resolutionDropDownList.items[CurItemIndex];
        EventDelegate.Add(resolutionDropDownList.onChange, OnResolutionSelectionChange);
    }

    public void OnResolutionSelectionChange()
    {
        UpdateGraphicsChanged();
    }

    /// <summary>
    /// The resolution is only switched inside the coroutine, which waits for the player's
    /// confirmation; this method returns before that happens.
    /// </summary>
    private void OnResolutionApplyClicked()
    {
        int num = resolutionDropDownList.items.IndexOf(resolutionDropDownList.value);
        if (num != m_currentResolutionIndex)
        {
            StartCoroutine(SetScreenResolution(num));
        }
    }

    /// <summary>
    /// Builds one "WIDTHxHEIGHT(RATEhz)" label per reported resolution, for example
    /// "1920x1080(60hz)", and finds which one is in use. In windowed mode the window size replaces
    /// the desktop size. Width, height and refresh rate must all match; if several match, the last
    /// wins, and if none match, or the list is empty, the index stays 0.
    /// </summary>
    private void InitScreenResolutions()
    {
        m_resolutions = Screen.resolutions;
        m_currentResolutionIndex = 0;
        // With no reported resolutions the dropdown is not set up and m_screenResolutions stays
        // unassigned.
        if (m_resolutions.Length <= 0)
        {
            return;
        }
        m_screenResolutions = new string[m_resolutions.Length];
        Resolution currentResolution = Screen.currentResolution;
        if (!m_IsFullScreen)
        {
            currentResolution.width = Screen.width;
            currentResolution.height = Screen.height;
        }
        Logger.Info(UILog.UI_SCENES, "Current screen resolution - " + currentResolution.width + "x" + currentResolution.height + " Refresh rate = " + currentResolution.refreshRate);
        for (int i = 0; i < m_resolutions.Length; i++)
        {
            if (currentResolution.width == m_resolutions[i].width && currentResolution.height == m_resolutions[i].height && currentResolution.refreshRate == m_resolutions[i].refreshRate)
            {
                m_currentResolutionIndex = i;
            }
            m_screenResolutions[i] = m_resolutions[i].width + "x" + m_resolutions[i].height + "(" + m_resolutions[i].refreshRate + "hz)";
        }
        for (int j = 0; j < m_screenResolutions.Length; j++)
        {
            Logger.Info(UILog.UI_SCENES, m_screenResolutions[j]);
        }
        Logger.Info(UILog.UI_SCENES, "Current Resolution index = " + m_currentResolutionIndex);
        SetupResolutionDropDown(new List<string>(m_screenResolutions), m_currentResolutionIndex);
    }

    /// <summary>
    /// Switches to the chosen resolution, then shows a confirmation box whose countdown text is
    /// refreshed each frame until the player confirms, cancels, or the time runs out. The remaining
    /// time is floored, so 9.7 seconds left shows as 9. Anything other than confirmation restores
    /// m_resolutions[m_currentResolutionIndex], which still holds the previous entry.
    /// keyBindingPanel.waitingForConfirmation is raised for as long as the box is open.
    /// </summary>
    private IEnumerator SetScreenResolution(int index)
    {
        if (m_resolutions != null && index <= m_resolutions.Length - 1)
        {
            Logger.Info(UILog.UI_SCENES, "Setting screen resolution to - " + m_resolutions[index].width + "x" + m_resolutions[index].height);
            Screen.SetResolution(m_resolutions[index].width, m_resolutions[index].height, m_IsFullScreen);
            keyBindingPanel.waitingForConfirmation = true;
            string confirmMessage = LocalizedString.New(TextID.OptionsGraphicsResolutionConfirmation, Mathf.FloorToInt(RESOLUTION_REVERT_TIME)).GetLocalizedText();
            UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsConfirmBoxTitle), confirmMessage, TUUILayer.OptionsPopup);
            float revertTime = Time.time + RESOLUTION_REVERT_TIME;
            while (!TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked") && !TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked") && revertTime > Time.time)
            {
                confirmMessage = LocalizedString.New(TextID.OptionsGraphicsResolutionConfirmation, Mathf.FloorToInt(revertTime - Time.time)).GetLocalizedText();
                TUUIDataStore.instance.SetValue("MessageBox.Text", confirmMessage);
                yield return null;
            }
            bool confirmed = TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked");
            bool cancelled = TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked");
            // Neither button was pressed, so the loop ended on the timeout and the still-open box
            // is closed by dispatching a close-scene event.
            if (!confirmed && !cancelled)
            {
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UICOverwritePopup", false), true);
            }
            keyBindingPanel.waitingForConfirmation = false;
            if (!confirmed)
            {
                Logger.Info(UILog.UI_SCENES, "Didn't stick, reverting to - " + m_resolutions[m_currentResolutionIndex].width + "x" + m_resolutions[m_currentResolutionIndex].height);
                Screen.SetResolution(m_resolutions[m_currentResolutionIndex].width, m_resolutions[m_currentResolutionIndex].height, m_IsFullScreen);
                yield break;
            }
            // After a confirmation the in-use entry is searched for again from the real screen
            // state, by the same matching rule as InitScreenResolutions. When found, the dropdown
            // label and the quality list are rebuilt from it.
            m_currentResolutionIndex = index;
            Resolution currentResolution = Screen.currentResolution;
            if (!m_IsFullScreen)
            {
                currentResolution.width = Screen.width;
                currentResolution.height = Screen.height;
            }
            for (int i = 0; i < m_resolutions.Length; i++)
            {
                if (currentResolution.width == m_resolutions[i].width && currentResolution.height == m_resolutions[i].height && currentResolution.refreshRate == m_resolutions[i].refreshRate)
                {
                    m_currentResolutionIndex = i;
                    resolutionDropDownList.value = m_resolutions[i].width + "x" + m_resolutions[i].height + "(" + currentResolution.refreshRate + "hz)";
                    InitGraphics();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Touches Screen.fullScreen only when the toggle differs from the applied state.
    /// </summary>
    private void ApplyFullScreen()
    {
        if (m_IsFullScreen != GetProperty<bool>("FullScreen"))
        {
            m_IsFullScreen = GetProperty<bool>("FullScreen");
            Screen.fullScreen = m_IsFullScreen;
        }
    }

    /// <summary>
    /// Calls InitGraphics, which rebuilds the quality list and recomputes graphicsChanged, so the
    /// fullscreen toggle alone can enable Apply.
    /// </summary>
    public void OnFullScreenClicked(GameObject go)
    {
        SetProperty("FullScreen", (!go.name.Contains("Off")) ? true : false);
        InitGraphics();
    }

    /// <summary>
    /// True when the selected quality or resolution index differs from the applied one, or the
    /// fullscreen toggle differs; an applied index of -1 leaves its part out.
    /// </summary>
    private void UpdateGraphicsChanged()
    {
        graphicsChanged = (m_currentQualityLevel != -1 && qualityDropDownList.items.IndexOf(qualityDropDownList.value) != m_currentQualityLevel) || (m_currentResolutionIndex != -1 && resolutionDropDownList.items.IndexOf(resolutionDropDownList.value) != m_currentResolutionIndex) || GetProperty<bool>("FullScreen") != m_IsFullScreen;
    }

    /// <summary>
    /// Quality is applied first, then a resolution change is started as a coroutine, then
    /// fullscreen. The flag recomputed here does not wait for the resolution confirmation.
    /// </summary>
    private void ApplyGraphics()
    {
        OnQualityApplyClicked();
        OnResolutionApplyClicked();
        ApplyFullScreen();
        UpdateGraphicsChanged();
    }

    /// <summary>
    /// Applies the detected quality and fullscreen directly; the resolution is left as it is.
    /// </summary>
    public void ResetGraphics()
    {
        AutoDetectGraphicsClicked();
        SetProperty("FullScreen", value: true);
        ApplyFullScreen();
    }

    /// <summary>
    /// Each channel gets a 0–1 volume, a whole-percent text (0.756 shows "76"), a mute flag and an
    /// enabled flag. A channel other than master is enabled only when neither master nor its own
    /// mute is set.
    /// </summary>
    private void InitAudio()
    {
        SetProperty("MasterVolume", OptionsManager.GetMasterVolume(), true);
        SetProperty("MusicVolume", OptionsManager.GetMusicVolume(), true);
        SetProperty("SFXVolume", OptionsManager.GetSfxVolume(), true);
        SetProperty("ChatSFXVolume", OptionsManager.GetChatSfxVolume(), true);
        SetProperty("MasterVolumeStr", Mathf.RoundToInt(OptionsManager.GetMasterVolume() * 100f).ToString(), true);
        SetProperty("MusicVolumeStr", Mathf.RoundToInt(OptionsManager.GetMusicVolume() * 100f).ToString(), true);
        SetProperty("SFXVolumeStr", Mathf.RoundToInt(OptionsManager.GetSfxVolume() * 100f).ToString(), true);
        SetProperty("ChatSFXVolumeStr", Mathf.RoundToInt(OptionsManager.GetChatSfxVolume() * 100f).ToString(), true);
        SetProperty("MasterVolumeMute", OptionsManager.GetMasterVolumeMute(), true);
        SetProperty("MusicVolumeMute", OptionsManager.GetMusicVolumeMute(), true);
        SetProperty("SFXVolumeMute", OptionsManager.GetSfxVolumeMute(), true);
        SetProperty("ChatSFXVolumeMute", OptionsManager.GetChatSfxVolumeMute(), true);
        SetProperty("EnabledMasterVolume", !OptionsManager.GetMasterVolumeMute(), true);
        SetProperty("EnabledMusicVolume", !OptionsManager.GetMasterVolumeMute() && !OptionsManager.GetMusicVolumeMute(), true);
        SetProperty("EnabledSFXVolume", !OptionsManager.GetMasterVolumeMute() && !OptionsManager.GetSfxVolumeMute(), true);
        SetProperty("EnabledChatSFXVolume", !OptionsManager.GetMasterVolumeMute() && !OptionsManager.GetChatSfxVolumeMute(), true);
        InitSpeakerConfig();
        UpdateAudioChanged();
    }

    /// <summary>
    /// Selects the dropdown entry for the current AudioSettings speaker mode; a mode not in
    /// speakerModeList falls back to index 1, Stereo.
    /// </summary>
    private void InitSpeakerConfig()
    {
        AudioSpeakerMode currentMode = AudioSettings.speakerMode;
        int num = Array.FindIndex(speakerModeList, (AudioSpeakerMode x) => x == currentMode);
        if (num == -1)
        {
            num = 1;
        }
        AudioSpeakerDropDownList.value = AudioSpeakerDropDownList.items[num];
    }

    /// <summary>
    /// Shared handler for the four volume sliders: stores the raw slider value and its percent
    /// text, then recomputes audioChanged.
    /// </summary>
    private void OnSliderChange(string propertyValueName, string propertyStringName)
    {
        if (UIProgressBar.current != null)
        {
            float value = UIProgressBar.current.value;
            SetProperty(propertyValueName, value);
            SetProperty(propertyStringName, Mathf.RoundToInt(value * 100f).ToString());
            UpdateAudioChanged();
        }
    }

    public void OnSliderChange_Music()
    {
        OnSliderChange("MusicVolume", "MusicVolumeStr");
    }

    public void OnSliderChange_SFX()
    {
        OnSliderChange("SFXVolume", "SFXVolumeStr");
    }

    public void OnSliderChange_Master()
    {
        OnSliderChange("MasterVolume", "MasterVolumeStr");
    }

    public void OnSliderChange_ChatSFX()
    {
        OnSliderChange("ChatSFXVolume", "ChatSFXVolumeStr");
    }

    /// <summary>
    /// Master mute also sets the enabled state of every other channel, since each needs both master
    /// and its own mute off.
    /// </summary>
    public void OnMuteButtonClicked_Master()
    {
        bool flag = GetProperty<bool>("MasterVolumeMute");
        flag = !flag;
        SetProperty("MasterVolumeMute", flag);
        SetProperty("EnabledMasterVolume", !flag);
        SetProperty("EnabledMusicVolume", !flag && !GetProperty<bool>("MusicVolumeMute"), true);
        SetProperty("EnabledSFXVolume", !flag && !GetProperty<bool>("SFXVolumeMute"), true);
        SetProperty("EnabledChatSFXVolume", !flag && !GetProperty<bool>("ChatSFXVolumeMute"), true);
        UpdateAudioChanged();
    }

    /// <summary>
    /// Toggles one channel's mute and sets its enabled property, which also depends on the master
    /// mute.
    /// </summary>
    private void OnMuteButtonClicked(string propertyName, string microPropertyName)
    {
        bool flag = GetProperty<bool>(propertyName);
        flag = !flag;
        SetProperty(propertyName, flag);
        SetProperty(microPropertyName, !flag && !GetProperty<bool>("MasterVolumeMute"), true);
        UpdateAudioChanged();
    }

    public void OnMuteButtonClicked_Music()
    {
        OnMuteButtonClicked("MusicVolumeMute", "EnabledMusicVolume");
    }

    public void OnMuteButtonClicked_Sfx()
    {
        OnMuteButtonClicked("SFXVolumeMute", "EnabledSFXVolume");
    }

    public void OnMuteButtonClicked_ChatSfx()
    {
        OnMuteButtonClicked("ChatSFXVolumeMute", "EnabledChatSFXVolume");
    }

    public void OnSpeakerConfigChanged()
    {
        UpdateAudioChanged();
    }

    /// <summary>
    /// A volume counts as changed at 0.004 or more apart, below one displayed percent. Any mute or
    /// speaker-mode difference also counts.
    /// </summary>
    private void UpdateAudioChanged()
    {
        audioChanged = Mathf.Abs(OptionsManager.GetMasterVolume() - GetProperty<float>("MasterVolume")) >= 0.004 || Mathf.Abs(OptionsManager.GetMusicVolume() - GetProperty<float>("MusicVolume")) >= 0.004 || Mathf.Abs(OptionsManager.GetSfxVolume() - GetProperty<float>("SFXVolume")) >= 0.004 || Mathf.Abs(OptionsManager.GetChatSfxVolume() - GetProperty<float>("ChatSFXVolume")) >= 0.004 || OptionsManager.GetMasterVolumeMute() != GetProperty<bool>("MasterVolumeMute") || OptionsManager.GetMusicVolumeMute() != GetProperty<bool>("MusicVolumeMute") || OptionsManager.GetSfxVolumeMute() != GetProperty<bool>("SFXVolumeMute") || OptionsManager.GetChatSfxVolumeMute() != GetProperty<bool>("ChatSFXVolumeMute") || IsSpeakerConfigChanged();
    }

    /// <summary>
    /// Turns the selected dropdown text back into a mode by its index in speakerModeList, so the
    /// dropdown text must be one of its items.
    /// </summary>
    private bool IsSpeakerConfigChanged()
    {
        int num = AudioSpeakerDropDownList.items.IndexOf(AudioSpeakerDropDownList.value);
        AudioSpeakerMode audioSpeakerMode = speakerModeList[num];
        return audioSpeakerMode != AudioSettings.speakerMode;
    }

    /// <summary>
    /// Applies mutes before volumes and mirrors the chat mute into the chat window's message-sound
    /// option. The speaker mode is both stored in OptionsManager and set on AudioSettings.
    /// </summary>
    private void ApplyAudio()
    {
        OptionsManager.SetMasterVolumeMute(GetProperty<bool>("MasterVolumeMute"));
        OptionsManager.SetMusicVolumeMute(GetProperty<bool>("MusicVolumeMute"));
        OptionsManager.SetSfxVolumeMute(GetProperty<bool>("SFXVolumeMute"));
        OptionsManager.SetChatSfxVolumeMute(GetProperty<bool>("ChatSFXVolumeMute"));
        IGameUI.GetChat().chatUIData.optionMessageSounds = !GetProperty<bool>("ChatSFXVolumeMute");
        OptionsManager.SetMasterVolume(GetProperty<float>("MasterVolume"));
        OptionsManager.SetMusicVolume(GetProperty<float>("MusicVolume"));
        OptionsManager.SetSfxVolume(GetProperty<float>("SFXVolume"));
        OptionsManager.SetChatSfxVolume(GetProperty<float>("ChatSFXVolume"));
        int num = AudioSpeakerDropDownList.items.IndexOf(AudioSpeakerDropDownList.value);
        OptionsManager.SetSpeakerMode(speakerModeList[num]);
        AudioSettings.speakerMode = speakerModeList[num];
        UpdateAudioChanged();
    }

    /// <summary>
    /// Sets master mute to true and then toggles it through OnMuteButtonClicked_Master. That leaves
    /// it false and also refreshes every channel's enabled property. Item 1 selects Stereo before
    /// everything is applied.
    /// </summary>
    private void ResetAudio()
    {
        SetProperty("MasterVolume", 1f);
        SetProperty("MasterVolumeStr", 100.ToString());
        SetProperty("MusicVolume", 1f);
        SetProperty("MusicVolumeStr", 100.ToString());
        SetProperty("SFXVolume", 1f);
        SetProperty("SFXVolumeStr", 100.ToString());
        SetProperty("ChatSFXVolume", 1f);
        SetProperty("ChatSFXVolumeStr", 100.ToString());
        SetProperty("MasterVolumeMute", value: true);
        SetProperty("MusicVolumeMute", value: false);
        SetProperty("SFXVolumeMute", value: false);
        SetProperty("ChatSFXVolumeMute", value: false);
        OnMuteButtonClicked_Master();
        AudioSpeakerDropDownList.value = AudioSpeakerDropDownList.items[1];
        ApplyAudio();
    }

    /// <summary>
    /// Builds one item per enum value, named after the dropdown entry its case maps to: 10 s at
    /// item 0, 30 s at 1, 60 s at 2 and off at 3. The dropdown must therefore hold at least four
    /// entries in that order.
    /// </summary>
    private void InitAutohideDropDownList()
    {
        AutoHideChatItems.Clear();
        foreach (TUUIChat.AutohideChatTimes autohideChatTimes in (TUUIChat.AutohideChatTimes[])Enum.GetValues(typeof(TUUIChat.AutohideChatTimes)))
        {
            int index = -1;
            switch (autohideChatTimes)
            {
                case TUUIChat.AutohideChatTimes.TEN_SECONDS:
                    index = 0;
                    break;
                case TUUIChat.AutohideChatTimes.THIRTY_SECONDS:
                    index = 1;
                    break;
                case TUUIChat.AutohideChatTimes.SIXTY_SECONDS:
                    index = 2;
                    break;
                case TUUIChat.AutohideChatTimes.OFF:
                    index = 3;
                    break;
            }
            AutoHideChatItems.Add(new AutoHideChatItem(AutohideChatDropDownList.items[index], autohideChatTimes));
        }
    }

    /// <summary>
    /// Item i pairs dropdown entry i with the enum value i, so the dropdown order must follow the
    /// numbering of TUUIChat.autoReveal.
    /// </summary>
    private void InitUnhideDropDownList()
    {
        UnhideChatItems.Clear();
        for (int i = 0; i < UnhideChatDropDownList.items.Count; i++)
        {
            UnhideChatItems.Add(new UnhideChatItem(UnhideChatDropDownList.items[i], (TUUIChat.autoReveal)i));
        }
    }

    /// <summary>
    /// Finds the items whose enum values equal the stored states and selects their names. If none
    /// match, the current item stays null, the dropdown is left alone and that dropdown is ignored
    /// by UpdateChatChanged.
    /// </summary>
    private void InitChat()
    {
        SetProperty("ChatTransparencyWindowClicked", OptionsManager.GetAutoTransparentWindowActive());
        short ChatAutoHideState = OptionsManager.GetAutohideChatState();
        m_currentChatAutohide = AutoHideChatItems.Where((AutoHideChatItem item) => (short)item.type == ChatAutoHideState).FirstOrDefault();
        if (m_currentChatAutohide != null)
        {
            AutohideChatDropDownList.value = m_currentChatAutohide.name;
        }
        int ChatUnhideEnumState = OptionsManager.GetUnhideChatWindowState();
        m_currentChatUnhide = UnhideChatItems.Where((UnhideChatItem item) => (int)item.type == ChatUnhideEnumState).FirstOrDefault();
        if (m_currentChatUnhide != null)
        {
            UnhideChatDropDownList.value = m_currentChatUnhide.name;
        }
        UpdateChatChanged();
    }

    public void OnChatTransparentWindowClick(GameObject go)
    {
        SetProperty("ChatTransparencyWindowClicked", (!go.name.Contains("Off")) ? true : false);
        UpdateChatChanged();
    }

    /// <summary>
    /// Compares by item name, which is the dropdown's display text.
    /// </summary>
    private void UpdateChatChanged()
    {
        chatChanged = (m_currentChatAutohide != null && AutohideChatDropDownList.value != m_currentChatAutohide.name) || (m_currentChatUnhide != null && UnhideChatDropDownList.value != m_currentChatUnhide.name) || GetProperty<bool>("ChatTransparencyWindowClicked") != OptionsManager.GetAutoTransparentWindowActive();
    }

    public void OnUnhideSelectionChanged()
    {
        UpdateChatChanged();
    }

    public void OnAutohideSelectionChanged()
    {
        UpdateChatChanged();
    }

    /// <summary>
    /// Looks up the item whose name is the selected text. It writes its value to OptionsManager and
    /// the chat window data, then makes it the current item so chatChanged clears. An unmatched
    /// text changes nothing.
    /// </summary>
    private void GetAutohideSelection()
    {
        AutoHideChatItem autoHideChatItem = AutoHideChatItems.Where((AutoHideChatItem a) => a.name == AutohideChatDropDownList.value).FirstOrDefault();
        if (autoHideChatItem != null)
        {
            OptionsManager.SetAutohideChatState((short)autoHideChatItem.type);
            IGameUI.GetChat().chatUIData.optionAutoHideDelay = (short)autoHideChatItem.type;
            m_currentChatAutohide = autoHideChatItem;
        }
    }

    private void GetUnhideSelection()
    {
        UnhideChatItem unhideChatItem = UnhideChatItems.Where((UnhideChatItem a) => a.name == UnhideChatDropDownList.value).FirstOrDefault();
        if (unhideChatItem != null)
        {
            OptionsManager.SetUnhideChatWindowState((short)unhideChatItem.type);
            IGameUI.GetChat().chatUIData.optionAutoReveal = unhideChatItem.type;
            m_currentChatUnhide = unhideChatItem;
        }
    }

    /// <summary>
    /// Applies transparency, then both dropdowns, then recomputes chatChanged against the new
    /// values.
    /// </summary>
    private void ApplyChat()
    {
        OptionsManager.SetAutoTransparentWindowActive(GetProperty<bool>("ChatTransparencyWindowClicked"));
        IGameUI.GetChat().chatUIData.optionAutoTransparency = GetProperty<bool>("ChatTransparencyWindowClicked");
        GetAutohideSelection();
        GetUnhideSelection();
        UpdateChatChanged();
    }

    /// <summary>
    /// Item 3 is the entry that InitAutohideDropDownList maps to OFF; item 1 maps to autoReveal
    /// value 1.
    /// </summary>
    private void ResetChat()
    {
        SetProperty("ChatTransparencyWindowClicked", value: true);
        AutohideChatDropDownList.value = AutohideChatDropDownList.items[3];
        UnhideChatDropDownList.value = UnhideChatDropDownList.items[1];
        ApplyChat();
    }

    private void InitHud()
    {
        SetProperty("HudWeaponInfo", OptionsManager.GetHudWeaponInfo());
        UpdateHudChanged();
    }

    public void OnHudWeaponInfoClicked(GameObject go)
    {
        SetProperty("HudWeaponInfo", (!go.name.Contains("Off")) ? true : false);
        UpdateHudChanged();
    }

    /// <summary>
    /// HUD has one setting, so its flag is a single comparison with OptionsManager.
    /// </summary>
    private void UpdateHudChanged()
    {
        hudChanged = OptionsManager.GetHudWeaponInfo() != GetProperty<bool>("HudWeaponInfo");
    }

    private void ApplyHud()
    {
        OptionsManager.SetHudWeaponInfo(GetProperty<bool>("HudWeaponInfo"));
        UpdateHudChanged();
    }

    private void ResetHud()
    {
        SetProperty("HudWeaponInfo", value: true);
        ApplyHud();
    }

    /// <summary>
    /// The key-binding panel keeps its own pending state through CanApply; the other tabs apply
    /// only when their flags are set, each recomputing its flag afterwards.
    /// </summary>
    public void OnApplyClicked()
    {
        if (keyBindingPanel.CanApply())
        {
            keyBindingPanel.OnApplyClicked();
        }
        if (controlsChanged)
        {
            ApplyControls();
        }
        if (graphicsChanged)
        {
            ApplyGraphics();
        }
        if (audioChanged)
        {
            ApplyAudio();
        }
        if (chatChanged)
        {
            ApplyChat();
        }
        if (hudChanged)
        {
            ApplyHud();
        }
    }

    public void OnCancelClicked()
    {
        OnCloseClicked();
    }

    /// <summary>
    /// Closes at once when nothing is pending; otherwise a confirmation box decides, and confirming
    /// closes without applying.
    /// </summary>
    public void OnCloseClicked()
    {
        if (keyBindingPanel.CanCloseMenu() && !controlsChanged && !graphicsChanged && !audioChanged && !chatChanged && !hudChanged)
        {
            IGameUI.CloseSettingsMenu();
            IGameUI.ClosePauseMenu();
        }
        else
        {
            StartCoroutine(ConfirmCloseCR());
        }
    }

    /// <summary>
    /// Polls the message-box flags once per frame until either button is pressed. Only confirmation
    /// closes the settings and pause menus; cancelling keeps the screen open with its edits.
    /// </summary>
    private IEnumerator ConfirmCloseCR()
    {
        keyBindingPanel.waitingForConfirmation = true;
        string confirmMessage = TextManager.Text(TextID.OptionsKeysUnsavedChanges);
        UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsConfirmBoxTitle), confirmMessage, TUUILayer.OptionsPopup);
        while (!TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked") && !TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            yield return null;
        }
        if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            IGameUI.CloseSettingsMenu();
            IGameUI.ClosePauseMenu();
        }
        keyBindingPanel.waitingForConfirmation = false;
    }

    /// <summary>
    /// Picks the reset for the tab named in the SelectedTab property. Key bindings use the panel's
    /// own default handling, and each other tab resets only after confirmation.
    /// </summary>
    public void OnDefaultClicked()
    {
        switch (GetProperty<string>("SelectedTab"))
        {
            case "TabKeyBindings":
                keyBindingPanel.OnDefaultClicked();
                break;
            case "TabControls":
                StartCoroutine(ConfirmDefaultCR(TextManager.Text(TextID.OptionsControlsLabel), ResetControls));
                break;
            case "TabGraphics":
                StartCoroutine(ConfirmDefaultCR(TextManager.Text(TextID.OptionsGraphicsLabel), ResetGraphics));
                break;
            case "TabAudio":
                StartCoroutine(ConfirmDefaultCR(TextManager.Text(TextID.OptionsAudioLabel), ResetAudio));
                break;
            case "TabChat":
                StartCoroutine(ConfirmDefaultCR(TextManager.Text(TextID.OptionsChatLabel), ResetChat));
                break;
            case "TabHUDOptions":
                StartCoroutine(ConfirmDefaultCR(TextManager.Text(TextID.OptionsHUDLabel), ResetHud));
                break;
            default:
                Logger.WarningFormat(UILog.OPTIONS, "Unidentified tab name: {0}", GetProperty<string>("SelectedTab"));
                break;
        }
    }

    /// <summary>
    /// With customMessage false the page name is inserted into the localized default-confirmation
    /// text; with true it is shown as the whole message. ResetFunction runs only on confirmation,
    /// and each reset applies its defaults immediately.
    /// </summary>
    private IEnumerator ConfirmDefaultCR(string pageName, Action ResetFunction, bool customMessage = false)
    {
        keyBindingPanel.waitingForConfirmation = true;
        string confirmMessage = ((!customMessage) ? LocalizedString.New(TextID.OptionsGenericDefaultConfirmation, pageName).GetLocalizedText() : pageName);
        UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsConfirmBoxTitle), confirmMessage, TUUILayer.OptionsPopup);
        while (!TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked") && !TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            yield return null;
        }
        if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            ResetFunction();
        }
        keyBindingPanel.waitingForConfirmation = false;
    }
}
