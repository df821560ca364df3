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
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_CameraInvertYAxis = false;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte m_CameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte m_VehicleCameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_vehicleHandlingIsMouse = true;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_ChatAudioAlertsActive = true;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_ChatAutoTransparentWindowActive = true;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public short m_UnhideChatWindowState = 2; //_CHATHIDDEN_NEW_ALL
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public short m_AutoHideChatState = 10; //_CHATHIDDENSTATE_AUTOHIDE
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte musicVolume = Conversion.PackUnsignedFloat01(1f);
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte sfxVolume = Conversion.PackUnsignedFloat01(1f);
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte masterVolume = Conversion.PackUnsignedFloat01(1f);
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public byte chatSfxVolume = Conversion.PackUnsignedFloat01(1f);

    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool musicVolumeMute = false;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool sfxVolumeMute = false;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool masterVolumeMute = false;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public bool chatSfxVolumeMute = false;
	
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;
	
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public SavedKeyBinding[] keyBindings = null;
}
