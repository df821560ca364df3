/*
 * Declares shared audio types: a parameter name with its float value, and enums for message
 * payloads, actions, playback and event-result states, effect kinds, beat-detector sizes and music
 * sync points. EffectType is a global alias for ObjectType, so both names refer to one enum.
 */
global using EffectType = Fabric.ObjectType;
using Fabric.TimelineComponent;

namespace Fabric
{
    public struct ParameterData
    {
        public float _value;
        public string _parameter;
    }

    public enum MessageType
    {
        Float,
        String,
        SwitchPresetData,
        DSPParameterData,
    }
    
    public enum ActionType
    {
        PlaySound,
        StopSound,
        PauseSound,
        UnpauseSound,
        SetVolume,
        SetPitch,
        SetSwitch,
        SetParameter,
        SetFadeIn,
        SetFadeOut,
        SetPan,
        AddPreset,
        RemovePreset,
        SetDSPParameter,
        RegisterGameObject,
        ResetDynamicMixer,
        AdvanceSequence,
        ResetSequence,
        SwitchPreset,
        SetTime,
        StopAll,
        LoadAudio,
        UnloadAudio,
        
        /// <summary>
        /// SwitchLayers jumps to 10000, so EnableLayer and DisableLayer take 10001 and 10002,
        /// leaving a gap above UnloadAudio at 22.
        /// </summary>
        SwitchLayers = 10000,
        EnableLayer,
        DisableLayer
    }

    public enum SoundPlayingState
    {
        Playing,
        Stopping,
        Stopped,
    }

    public enum EventState
    {
        Idle,
        InQueue,
        Handled,
        Handled_Virtualized,
        Not_Handled,
        Not_Handled_MinimumPlaybackInterval,
        Failed_Uknown,
        Failed_Invalid_Instance,
        Failed_No_Listeners,
        Failed_Invalid_GameObject,
        Failed_SetProperty,
    }

    public enum ObjectType
    {
        LowPass,
        HighPass,
        Echo,
        Distorion,
        Chorus,
        Panner,
        SamplePlayerPanner,
        Radio,
        BitCrusher,
    }

    public enum BeatDetectorConstants
    {
        /// <summary>
        /// These members are explicit constants (2, 256 and 5), not a sequence, and reading one as
        /// a number needs a cast to int.
        /// </summary>
        kNumChannels = 2,
        SamplesSize = 256,
        kHistorySize = 5,
    }

    public enum MusicSyncPoint
    {
        OnBeat,
        OnBar,
        OnEnd,
        OnExitCue,
    }
}
