/*
 * Reads and writes the local player's options, which live in the owning network user's account,
 * and pushes changes to the server. Getters look up the client state and, when there is none, fall
 * back to fixed defaults or, for volumes and mutes, to the last value seen. Setters change the
 * account options in place and, unless a hook claims the send, send the whole options object by
 * RPC. Key bindings are kept as compact SavedKeyBinding records, whose bit-stream codec Awake
 * registers once. Awake also loads the HUD weapon info flag, which lives only in PlayerPrefs, and
 * hooks network-user readiness to apply speaker mode and master volume.
 */
using System;
using TFUMod;
using UnityEngine;

public class OptionsManager : RegistrySingleton<OptionsManager>
{

    /// <summary>
    /// Static, so the codec is registered at most once however many instances run Awake.
    /// </summary>
    private static bool codecIsSetup;
    /// <summary>
    /// These last* fields let the volume and mute getters answer when no client state exists;
    /// volumes start at 1 and mutes at false.
    /// </summary>
    private static float lastMusicVolume = 1f;
    private static bool lastMusicVolumeMute;
    private static float lastSfxVolume = 1f;
    private static bool lastSfxVolumeMute;
    private static float lastMasterVolume = 1f;
    private static bool lastMasterVolumeMute;
    private static float lastChatSfxVolume = 1f;
    private static bool lastChatSfxVolumeMute;
    /// <summary>
    /// Kept only locally and mirrored into PlayerPrefs; it is never sent to the server.
    /// </summary>
    private static bool m_bHudWeaponInfo = true;

    public OptionsManager()
    {
    }
    public static void RegisterSavedKeyBindingBitstream()
    {
        if (!OptionsManager.codecIsSetup)
        {
            uLink.BitStreamCodec.AddAndMakeArray<SavedKeyBinding>(new uLink.BitStreamCodec.Deserializer(OptionsManager.SavedKeyBindingRead), new uLink.BitStreamCodec.Serializer(OptionsManager.SavedKeyBindingWrite));
            OptionsManager.codecIsSetup = true;
        }
    }

    /// <summary>
    /// Writes one byte of context index, one byte of command and a 16-bit key. The context index is
    /// cast to a byte, so values above 255 do not survive. SavedKeyBindingRead must read the fields
    /// in this same order and width.
    /// </summary>
    public static void SavedKeyBindingWrite(uLink.BitStream a, object b, params object[] args)
    {
        SavedKeyBinding savedKeyBinding = (SavedKeyBinding)b;
        a.Write<byte>((byte)savedKeyBinding.contextIndex, new object[0]);
        a.Write<byte>(savedKeyBinding.command, new object[0]);
        a.Write<short>(savedKeyBinding.key, new object[0]);
    }

    /// <summary>
    /// Mirrors SavedKeyBindingWrite field for field: byte context, byte command, short key.
    /// </summary>
    public static object SavedKeyBindingRead(uLink.BitStream a, params object[] args)
    {
        return new SavedKeyBinding
        {
            contextIndex = (InputToAction.InputContext)a.Read<byte>(new object[0]),
            command = a.Read<byte>(new object[0]),
            key = a.Read<short>(new object[0])
        };
    }

    private void Awake()
    {
        NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
        OptionsManager.m_bHudWeaponInfo = false;
        // The fallback of 1 turns the flag on when the key has never been saved; a stored value of
        // 0 or below turns it off.
        if (PlayerPrefs.GetInt("HudWeaponInfo", 1) > 0)
        {
            OptionsManager.m_bHudWeaponInfo = true;
        }
        OptionsManager.RegisterSavedKeyBindingBitstream();
    }

    /// <summary>
    /// Runs when the network user becomes ready. It applies the stored speaker mode to Unity's
    /// audio settings and adds OnInitialSyncFromServer. A multicast delegate is fixed at the moment
    /// it is invoked, so the newly added handler runs on the next readiness notification, not this
    /// one.
    /// </summary>
    private void OnUserInstantiated(NetworkUserClient cc)
    {
        NetworkUserSingleton.OnNetworkUserReady += OnInitialSyncFromServer;
        AudioSettings.speakerMode = OptionsManager.GetSpeakerMode(null);
    }

    /// <summary>
    /// Removes itself first, so each subscription runs once. It then re-applies the master volume:
    /// GetMasterVolume reads the account value, and SetMasterVolume pushes it to
    /// MasterVolumeControl and sends the options to the server.
    /// </summary>
    private void OnInitialSyncFromServer(NetworkUserClient cc)
    {
        NetworkUserSingleton.OnNetworkUserReady -= OnInitialSyncFromServer;
        OptionsManager.SetMasterVolume(OptionsManager.GetMasterVolume(null));
    }

    /// <summary>
    /// Every getter without an argument, and every setter, goes through this. It returns null while
    /// there is no owner network user.
    /// </summary>
    private NetworkUserClientState GetNetworkUserClientState()
    {
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser)
        {
            return ownerNetworkUser.GetComponent<NetworkUserClientState>();
        }
        return null;
    }

    /// <summary>
    /// Sends the whole Options object, not just the changed field, to the server's SetOptions RPC.
    /// When Hooks.OptionsSent returns true the RPC is skipped, but the caller has already changed
    /// the local account copy.
    /// </summary>
    private static void SendToServer(Options ii)
    {
        if (Hooks.OptionsSent(ii)) return;
        RegistrySingleton<OptionsManager>.instance.networkView.RPC<Options>("SetOptions", uLink.RPCMode.Server, ii);
    }

    /// <summary>
    /// Getters share one pattern: use the passed client state if there is one, otherwise the
    /// owner's, and with neither return a fixed default (false here).
    /// </summary>
    public static bool GetCameraInvertYAxis(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.m_CameraInvertYAxis;
        }
        return false;
    }

    /// <summary>
    /// The value is stored packed and unpacked here to a float; 0.5 is returned when there is no
    /// client state.
    /// </summary>
    public static float GetCameraSensitivity(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.m_CameraSensitivity);
        }
        return 0.5f;
    }

    public static float GetVehicleCameraSensitivity(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.m_VehicleCameraSensitivity);
        }
        return 0.5f;
    }

    /// <summary>
    /// Defaults to true when no client state is available.
    /// </summary>
    public static bool GetIsVehicleControlMouse(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.m_vehicleHandlingIsMouse;
        }
        return true;
    }

    /// <summary>
    /// Volume getters refresh the cached last value from the account when a client state exists and
    /// return the cache in every case. Before any client state appears they return 1, or whatever
    /// the matching setter last stored.
    /// </summary>
    public static float GetMusicVolume(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastMusicVolume = Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.musicVolume);
        }
        return OptionsManager.lastMusicVolume;
    }

    public static float GetSfxVolume(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastSfxVolume = Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.sfxVolume);
        }
        return OptionsManager.lastSfxVolume;
    }

    public static float GetMasterVolume(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastMasterVolume = Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.masterVolume);
        }
        return OptionsManager.lastMasterVolume;
    }

    public static float GetChatSfxVolume(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastChatSfxVolume = Conversion.UnpackUnsignedFloat01(networkUserClientState.Account.m_Options.chatSfxVolume);
        }
        return OptionsManager.lastChatSfxVolume;
    }

    /// <summary>
    /// Mute getters cache in the same way as the volume getters; when no state has ever been seen
    /// they return false.
    /// </summary>
    public static bool GetMusicVolumeMute(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastMusicVolumeMute = networkUserClientState.Account.m_Options.musicVolumeMute;
        }
        return OptionsManager.lastMusicVolumeMute;
    }

    public static bool GetSfxVolumeMute(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastSfxVolumeMute = networkUserClientState.Account.m_Options.sfxVolumeMute;
        }
        return OptionsManager.lastSfxVolumeMute;
    }

    public static bool GetMasterVolumeMute(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastMasterVolumeMute = networkUserClientState.Account.m_Options.masterVolumeMute;
        }
        return OptionsManager.lastMasterVolumeMute;
    }

    public static bool GetChatSfxVolumeMute(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            OptionsManager.lastChatSfxVolumeMute = networkUserClientState.Account.m_Options.chatSfxVolumeMute;
        }
        return OptionsManager.lastChatSfxVolumeMute;
    }

    /// <summary>
    /// Stereo is the fallback that OnUserInstantiated applies if no client state is found.
    /// </summary>
    public static AudioSpeakerMode GetSpeakerMode(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.speakerMode;
        }
        return AudioSpeakerMode.Stereo;
    }

    public static bool GetAutoTransparentWindowActive(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.m_ChatAutoTransparentWindowActive;
        }
        return false;
    }

    public static short GetUnhideChatWindowState(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.m_UnhideChatWindowState;
        }
        return 0;
    }

    /// <summary>
    /// Returns 10 when there is no client state, unlike the unhide state, whose fallback is 0.
    /// </summary>
    public static short GetAutohideChatState(NetworkUserClientState a = null)
    {
        NetworkUserClientState networkUserClientState = (a != null) ? a : RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState)
        {
            return networkUserClientState.Account.m_Options.m_AutoHideChatState;
        }
        return 10;
    }

    /// <summary>
    /// Setters do nothing without a client state, because there is nowhere to store the value. With
    /// one, they change the account options in place and send them.
    /// </summary>
    public static void SetCameraInvertYAxis(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_CameraInvertYAxis = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static void SetIsVehicleControlMouse(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_vehicleHandlingIsMouse = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    /// <summary>
    /// Stored in packed form through PackUnsignedFloat01; GetCameraSensitivity unpacks it.
    /// </summary>
    public static void SetCameraSensitivity(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_CameraSensitivity = Conversion.PackUnsignedFloat01(a);
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static void SetVehicleCameraSensitivity(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_VehicleCameraSensitivity = Conversion.PackUnsignedFloat01(a);
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    /// <summary>
    /// Unlike the plain setters, volume setters also apply the value to MasterVolumeControl, but
    /// only when a client state exists. The cached last value is updated in every case, so
    /// GetMusicVolume reflects the call even with no client state.
    /// </summary>
    public static void SetMusicVolume(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.musicVolume = Conversion.PackUnsignedFloat01(a);
            MasterVolumeControl.MusicVolume = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastMusicVolume = a;
    }

    public static void SetSfxVolume(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.sfxVolume = Conversion.PackUnsignedFloat01(a);
            MasterVolumeControl.SfxVolume = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastSfxVolume = a;
    }

    public static void SetMasterVolume(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.masterVolume = Conversion.PackUnsignedFloat01(a);
            MasterVolumeControl.MasterVolume = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastMasterVolume = a;
    }

    public static void SetChatSfxVolume(float a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.chatSfxVolume = Conversion.PackUnsignedFloat01(a);
            MasterVolumeControl.ChatSfxVolume = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastChatSfxVolume = a;
    }

    /// <summary>
    /// Mute setters store and send the flag and update the cache, but do not touch
    /// MasterVolumeControl.
    /// </summary>
    public static void SetMusicVolumeMute(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.musicVolumeMute = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastMusicVolumeMute = a;
    }

    public static void SetSfxVolumeMute(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.sfxVolumeMute = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastSfxVolumeMute = a;
    }

    public static void SetMasterVolumeMute(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.masterVolumeMute = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastMasterVolumeMute = a;
    }

    public static void SetChatSfxVolumeMute(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.chatSfxVolumeMute = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
        OptionsManager.lastChatSfxVolumeMute = a;
    }

    /// <summary>
    /// Only stores and sends the mode. AudioSettings.speakerMode is set from the stored value in
    /// OnUserInstantiated, not here.
    /// </summary>
    public static void SetSpeakerMode(AudioSpeakerMode a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.speakerMode = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static void SetAutoTransparentWindowActive(bool a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_ChatAutoTransparentWindowActive = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static void SetUnhideChatWindowState(short a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_UnhideChatWindowState = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static void SetAutohideChatState(short a)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.m_AutoHideChatState = a;
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    public static bool GetHudWeaponInfo()
    {
        return OptionsManager.m_bHudWeaponInfo;
    }

    /// <summary>
    /// Saved as 1 or 0 under the HudWeaponInfo key, the same key Awake reads.
    /// </summary>
    public static void SetHudWeaponInfo(bool a)
    {
        OptionsManager.m_bHudWeaponInfo = a;
        if (a)
        {
            PlayerPrefs.SetInt("HudWeaponInfo", 1);
            return;
        }
        PlayerPrefs.SetInt("HudWeaponInfo", 0);
    }

    /// <summary>
    /// Updates or appends the saved binding for the reference's context and command, in the local
    /// account options only. Nothing is sent, so callers follow with UpdateKeyBindings.
    /// </summary>
    public static void SetKeyBinding(InputToAction.DefinitionReference keyBinding)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            SavedKeyBinding newKeyBinding = new SavedKeyBinding();
            newKeyBinding.contextIndex = keyBinding.contextIndex;
            // Command encoding: a keyIndex of 0 maps to actionIndex + 5, and any other keyIndex to
            // keyIndex - 1. For example, keyIndex 0 with actionIndex 3 gives 8, and keyIndex 2
            // gives 1. The result is cast to a byte, so sums over 255 wrap.
            newKeyBinding.command = (byte)(((int)keyBinding.keyIndex == 0) ? ((int)keyBinding.actionIndex + 5) : ((int)keyBinding.keyIndex - 1));
            // Key encoding: a mouse action is stored as its value + 1, otherwise the keyboard
            // KeyCode value + 16. For example, mouse action 0 gives 1 and KeyCode 97 gives 113.
            // GetKeyBinding reverses this.
            newKeyBinding.key = (short)((keyBinding.mouseKey != InputToAction.MouseAction.None) ? ((int)(keyBinding.mouseKey + 1)) : ((int)keyBinding.keyboardKey + 16));
            // An entry is identified by context and command together, so bindings added only
            // through this method keep at most one entry per pair.
            int num = Array.FindIndex<SavedKeyBinding>(networkUserClientState.Account.m_Options.keyBindings, (SavedKeyBinding item) => item.contextIndex == newKeyBinding.contextIndex && item.command == newKeyBinding.command);
            // With no match the array grows by one and the binding is appended. A match only has
            // its key replaced, leaving context and command as they are.
            if (num == -1)
            {
                num = networkUserClientState.Account.m_Options.keyBindings.Length;
                Array.Resize<SavedKeyBinding>(ref networkUserClientState.Account.m_Options.keyBindings, num + 1);
                networkUserClientState.Account.m_Options.keyBindings[num] = newKeyBinding;
            }
            else
            {
                networkUserClientState.Account.m_Options.keyBindings[num].key = newKeyBinding.key;
            }
        }
    }

    /// <summary>
    /// Fills in the reference's mouse and keyboard key from a saved entry and returns true. It
    /// returns false, leaving the reference unchanged, when there is no client state, no matching
    /// entry, or a stored key of 0 or below. The command is derived exactly as in SetKeyBinding, so
    /// lookups find the same entries.
    /// </summary>
    public static bool GetKeyBinding(ref InputToAction.DefinitionReference keyBinding)
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            InputToAction.InputContext contextIndex = keyBinding.contextIndex;
            byte command = (byte)(((int)keyBinding.keyIndex == 0) ? ((int)keyBinding.actionIndex + 5) : ((int)keyBinding.keyIndex - 1));
            int num = Array.FindIndex<SavedKeyBinding>(networkUserClientState.Account.m_Options.keyBindings, (SavedKeyBinding item) => item.contextIndex == contextIndex && item.command == command);
            if (num != -1)
            {
                short key = networkUserClientState.Account.m_Options.keyBindings[num].key;
                if (key > 0)
                {
                    // Keys 1–15 decode as mouse action key - 1 with KeyCode.None. Keys of 16 and
                    // above decode as KeyCode key - 16, with the mouse action set to -1. So 113
                    // gives KeyCode 97 and 1 gives mouse action 0; mouse action values 0–14
                    // round-trip.
                    keyBinding.mouseKey = (InputToAction.MouseAction)((key < 16) ? (key - 1) : -1);
                    keyBinding.keyboardKey = ((key >= 16) ? ((KeyCode)(key - 16)) : KeyCode.None);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the bindings with an empty array and sends at once, so GetKeyBinding returns false
    /// for every reference afterwards.
    /// </summary>
    public static void ResetKeyBindings()
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            networkUserClientState.Account.m_Options.keyBindings = new SavedKeyBinding[0];
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    /// <summary>
    /// Sends the current options to the server, including bindings changed by SetKeyBinding.
    /// </summary>
    public static void UpdateKeyBindings()
    {
        NetworkUserClientState networkUserClientState = RegistrySingleton<OptionsManager>.instance.GetNetworkUserClientState();
        if (networkUserClientState != null)
        {
            OptionsManager.SendToServer(networkUserClientState.Account.m_Options);
        }
    }

    
}
