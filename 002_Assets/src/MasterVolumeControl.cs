/*
 * Turns the player's option settings into volume levels between 0 and 1. Each category's level is
 * clamped and multiplied by the clamped master level, and the category's own mute or the master
 * mute forces zero; for example, master 0.8 with music 0.5 gives 0.4. Each instance reports one
 * category's level through its volume property.
 */
using UnityEngine;

[AddComponentMenu("Fabric/Components/MasterVolumeControl")]
public class MasterVolumeControl : MonoBehaviour {
    public enum Category {
        Sfx,
        Music,
        ChatSfx
    }

    public Category category = Category.Sfx;

    public static float MasterVolume
    {
        get
        {
            return OptionsManager.GetMasterVolumeMute(null) ? 0f : (Mathf.Clamp01(OptionsManager.GetMasterVolume(null)));
        }
        set
        {
        }
    }

    public static float SfxVolume
    {
        get
        {
            return OptionsManager.GetSfxVolumeMute(null) ? 0 : (Mathf.Clamp01(OptionsManager.GetSfxVolume(null)) * MasterVolume);
        }
        set
        {
        }
    }

    public static float MusicVolume
    {
        get
        {
            return OptionsManager.GetMusicVolumeMute(null) ? 0 : (Mathf.Clamp01(OptionsManager.GetMusicVolume(null)) * MasterVolume);
        }
        set
        {
        }
    }

    public static float ChatSfxVolume
    {
        get
        {
            return OptionsManager.GetChatSfxVolumeMute(null) ? 0 : (Mathf.Clamp01(OptionsManager.GetChatSfxVolume(null)) * MasterVolume);
        }
        set
        {
        }
    }

    public float volume
    {
        get
        {
            switch (category)
            {
                case Category.Music:
                    return MusicVolume;
                case Category.Sfx:
                    return SfxVolume;
                case Category.ChatSfx:
                    return ChatSfxVolume;
            }
            // Reached only for a category value outside the three handled cases.
            return 1f;
        }
    }
}
