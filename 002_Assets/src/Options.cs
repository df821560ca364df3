using PropertySystem;
using System;
using UnityEngine;

/// <summary>
/// Every field is tagged for owner sync and saving, and any field added should carry the same flags
/// to be stored.
/// </summary>
[Serializable]
public class Options
{
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool m_CameraInvertYAxis = false;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public byte m_CameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public byte m_VehicleCameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool m_vehicleHandlingIsMouse = true;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool m_ChatAudioAlertsActive = true;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool m_ChatAutoTransparentWindowActive = true;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public short m_UnhideChatWindowState = 2; //_CHATHIDDEN_NEW_ALL
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public short m_AutoHideChatState = 10; //_CHATHIDDENSTATE_AUTOHIDE
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public byte musicVolume = Conversion.PackUnsignedFloat01(1f);
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public byte sfxVolume = Conversion.PackUnsignedFloat01(1f);
	[Cpt(Cnt.syncOwner | Cnt.save)]
    public byte masterVolume = Conversion.PackUnsignedFloat01(1f);
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public byte chatSfxVolume = Conversion.PackUnsignedFloat01(1f);

    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool musicVolumeMute = false;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool sfxVolumeMute = false;
	[Cpt(Cnt.syncOwner | Cnt.save)]
    public bool masterVolumeMute = false;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public bool chatSfxVolumeMute = false;
	
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;
	
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public SavedKeyBinding[] keyBindings = null;
}
