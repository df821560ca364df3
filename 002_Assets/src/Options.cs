/*
 * Holds the player's option settings as a serializable class. Every field has SyncProperty with
 * the syncOwner and save flags, so each one goes through the property system as a synced, saved
 * value. Sensitivities and volumes are stored as bytes packed from 0 to 1 floats, which keeps each
 * value to one byte.
 */
using PropertySystem;
using System;
using UnityEngine;

[Serializable]
public class Options
{
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_CameraInvertYAxis = false;
    /// <summary>
    /// This packs 0.5, the midpoint of the 0 to 1 range, into a byte. Reading it needs the matching
    /// unpack rather than the raw byte.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte m_CameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte m_VehicleCameraSensitivity = Conversion.PackUnsignedFloat01(0.5f);
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_vehicleHandlingIsMouse = true;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_ChatAudioAlertsActive = true;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool m_ChatAutoTransparentWindowActive = true;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public short m_UnhideChatWindowState = 2; //_CHATHIDDEN_NEW_ALL
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public short m_AutoHideChatState = 10; //_CHATHIDDENSTATE_AUTOHIDE
    /// <summary>
    /// Volumes default to 1, the top of the packed range. Muting is held in the separate bool
    /// fields below, so it does not change the stored level.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte musicVolume = Conversion.PackUnsignedFloat01(1f);
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte sfxVolume = Conversion.PackUnsignedFloat01(1f);
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte masterVolume = Conversion.PackUnsignedFloat01(1f);
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public byte chatSfxVolume = Conversion.PackUnsignedFloat01(1f);

    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool musicVolumeMute = false;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool sfxVolumeMute = false;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool masterVolumeMute = false;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public bool chatSfxVolumeMute = false;
	
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;
	
	/// <summary>
	/// This defaults to null, not an empty array, so any code that reads it must handle null.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public SavedKeyBinding[] keyBindings = null;
}
