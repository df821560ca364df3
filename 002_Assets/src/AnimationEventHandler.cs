/*
 * Turns Unity animation events into audio posts, visual-effect spawns and ground decals for the
 * GameObject it sits on. Audio and VFX events carry their options as newline-separated terms,
 * which the two Unpack methods parse. Started sounds and spawned effects are recorded in two
 * dictionaries keyed by the AnimationState that raised them. Update sweeps both dictionaries each
 * frame and ends whatever belongs to states that are no longer enabled. Init supplies the
 * AnimationController used to gate audio and the surface type used for footprints, and footstep
 * and decal events share one cache of child transforms found by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logging;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour {
  ////////////////////////
  ///// AUDIO EVENTS /////
  ////////////////////////

  [Serializable]
  public enum AudioEventAction {
    OneShot,
    Start,
    Stop,
    /// <summary>
    /// Unlike Start, a repeat StartOnce event for a name that is still recorded posts nothing.
    /// </summary>
    StartOnce,
  };

  public struct AUDIO_EVENT_DATA {
    public string eventName;
    public AudioEventAction eventAction;
  };

  /// <summary>
  /// Splits on newlines. The first line is the event name, and each later line must be an A= term
  /// naming an AudioEventAction. With no term the action stays OneShot. For example
  /// "Engine\nA=Start" gives name "Engine" and action Start. Enum.Parse throws for an unknown
  /// action name, and any other line throws the Unsupported term exception, including the empty
  /// line left by a trailing newline.
  /// </summary>
  static public AUDIO_EVENT_DATA UnpackAudioEventData(string eventDataAsString) {
    string[] eventDataStrings = eventDataAsString.Split(new Char[] {
      '\n'
    });

    AUDIO_EVENT_DATA unpackedEventData;
    unpackedEventData.eventName = eventDataStrings[0];
    unpackedEventData.eventAction = AudioEventAction.OneShot;

    for (int i = 1; i < eventDataStrings.Length; ++i) {
      string thisEventDataString = eventDataStrings[i];

      if (thisEventDataString.StartsWith("A=")) {
        unpackedEventData.eventAction = (AudioEventAction)Enum.Parse(typeof(AudioEventAction), thisEventDataString.Substring(2));
      } else {
        throw new Exception("Unsupported term: \"" + thisEventDataString + "\"!");
      }
    }

    return unpackedEventData;
  }

  private void OnAudioEvent(AnimationEvent evt) {
    AUDIO_EVENT_DATA eventData = UnpackAudioEventData(evt.stringParameter);

    // The controller may veto playback for this clip and time, except on objects whose tag ends in
    // Vehicle. If Init has not set a controller, the check is skipped.
    if (m_AnimationController && !gameObject.tag.EndsWith("Vehicle") && !m_AnimationController.CanPlayAudioForClip(eventData.eventName, evt.animationState.clip.name, evt.time)) {
      return;
    }

    string eventName = AudioEventTags.GetEventNameWithTagsReplaced(eventData.eventName, gameObject);

    // For Start and Stop, the state's playback direction chooses the effect. Start starts on
    // forward speed and stops otherwise, including at speed 0; Stop does the reverse. So an
    // animation played backwards undoes its own sounds.
    switch (eventData.eventAction) {
      case AudioEventAction.OneShot:
        AudioManager.PostEvent(eventName, Fabric.ActionType.PlaySound, gameObject);
        break;
      case AudioEventAction.Start:
        if (evt.animationState.speed > 0.0f) {
          StartAudioEvent(evt.animationState, eventName);
        }
        else {
          StopAudioEvent(evt.animationState, eventName);
        }
        break;
      case AudioEventAction.Stop:
        if (evt.animationState.speed < 0.0f) {
          StartAudioEvent(evt.animationState, eventName);
        }
        else {
          StopAudioEvent(evt.animationState, eventName);
        }
        break;
      case AudioEventAction.StartOnce:
        StartAudioEvent(evt.animationState, eventName, false);
        break;
    }
  }

  /// <summary>
  /// The first start of a name on a state posts PlaySound and records the name. A repeat posts
  /// PlaySound again only when isLooping is true, so StartOnce plays once until the name is
  /// stopped.
  /// </summary>
  private void StartAudioEvent(AnimationState animState, string eventName, bool isLooping = true) {
    HashSet<string> activeAudioEvents;

    if (!allActiveAudioEvents.TryGetValue(animState, out activeAudioEvents)) {
      allActiveAudioEvents[animState] = activeAudioEvents = new HashSet<string>();
    }

    if (!activeAudioEvents.Contains(eventName)) {
      AudioManager.PostEvent(eventName, Fabric.ActionType.PlaySound, gameObject);
      activeAudioEvents.Add(eventName);
    } else if (isLooping) {
      AudioManager.PostEvent(eventName, Fabric.ActionType.PlaySound, gameObject);
    }
  }

  private void StopAudioEvent(AnimationState animState, string eventName) {
    HashSet<string> activeAudioEvents;

    // StopSound is posted only for a name recorded as started on this state, so unmatched stops
    // are silent. Empty sets are removed, so allActiveAudioEvents only keys states that still have
    // sounds.
    if (allActiveAudioEvents.TryGetValue(animState, out activeAudioEvents) && activeAudioEvents.Remove(eventName)) {
      AudioManager.PostEvent(eventName, Fabric.ActionType.StopSound, gameObject);

      if (activeAudioEvents.Count == 0) {
        allActiveAudioEvents.Remove(animState);
      }
    }
  }

  private void UpdateAudio() {
    // Disabled states are gathered first and removed after the loop, because removing from a
    // dictionary while enumerating it throws InvalidOperationException.
    List<AnimationState> removeAnimStates = new List<AnimationState>();

    foreach (var kv in allActiveAudioEvents) {
      AnimationState animState = kv.Key;
      HashSet<string> activeAudioEvents = kv.Value;

      if (!animState.enabled) {
        // If the current animature stops, we need to stop any audio it had playing
        foreach (string eventName in activeAudioEvents) {
          AudioManager.PostEvent(eventName, Fabric.ActionType.StopSound, gameObject);
        }

        removeAnimStates.Add(animState);
      }
    }

    foreach (var animState in removeAnimStates) {
      allActiveAudioEvents.Remove(animState);
    }
  }

  ////////////////////////
  ///// VFX   EVENTS /////
  ////////////////////////

  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  public enum VfxEventFlags {
    /// <summary>
    /// The flags are separate bits and may be combined; a value of 5 is Attach with AutoStop.
    /// </summary>
    Attach = 1 << 0,
    AutoKill = 1 << 1,
    AutoStop = 1 << 2,
  };

  [Serializable]
  public enum VfxEventAction {
    /// <summary>
    /// None is the default when no A= term is given, and OnVfxEvent has no case for it, so it does
    /// nothing.
    /// </summary>
    None = 0,
    Play = 1,
    PauseAnim = 2,
    Stop = 3,
    StopAll = 4,
    Kill = 5,
    KillAll = 6,
  };


  public struct VFX_EVENT_DATA {
    public VfxEventAction eventAction;
    public VfxEventFlags eventFlags;
  };

  /// <summary>
  /// Unlike the audio format there is no name line: every line must be an A= or F= term, and a
  /// later term of the same kind overrides an earlier one. "A=Play\nF=5" gives Play with Attach and
  /// AutoStop, since Enum.Parse also accepts numeric text. Missing terms leave None and no flags,
  /// and any other line throws.
  /// </summary>
  static public VFX_EVENT_DATA UnpackVfxEventData(string eventDataAsString) {
    string[] eventDataStrings = eventDataAsString.Split(new Char[] {
      '\n'
    });

    VFX_EVENT_DATA unpackedEventData;
    unpackedEventData.eventAction = VfxEventAction.None;
    unpackedEventData.eventFlags = 0;

    foreach (string thisEventDataString in eventDataStrings) {
      if (thisEventDataString.StartsWith("A=")) {
        unpackedEventData.eventAction = (VfxEventAction)Enum.Parse(typeof(VfxEventAction), thisEventDataString.Substring(2));
      } else if (thisEventDataString.StartsWith("F=")) {
        unpackedEventData.eventFlags = (VfxEventFlags)Enum.Parse(typeof(VfxEventFlags), thisEventDataString.Substring(2));
      } else {
        throw new Exception("Unsupported term: \"" + thisEventDataString + "\"!");
      }
    }

    return unpackedEventData;
  }

  /// <summary>
  /// Pairs a spawned effect with the flags it was played with, so UpdateVfx and OnDisable can
  /// choose how to end it.
  /// </summary>
  struct ManagedVfx {
    public ManagedVfx(VisualEffect _vfx, VfxEventFlags _vfxFlags) {
      vfx = _vfx;
      vfxFlags = _vfxFlags;
    }

    public readonly VisualEffect vfx;
    public readonly VfxEventFlags vfxFlags;
  };

  void OnVfxEvent(AnimationEvent evt) {
    VFX_EVENT_DATA eventData = UnpackVfxEventData(evt.stringParameter);

    switch (eventData.eventAction) {
      case VfxEventAction.PauseAnim: {
        // Freezes the animation state that raised the event.
        evt.animationState.speed = 0.0f;
        break;
      }

      case VfxEventAction.Play: {
        if (!evt.objectReferenceParameter) {
          Logger.Error(GameLog.ANIMATION_EVENTS, "Attempted to play a VFX event on " + evt.animationState.name + " but no prefab was specified.");
          break;
        }

        VisualEffect vfx = null;
        // The object reference is cast to GameObject, which throws InvalidCastException for any
        // other kind of asset. With Attach the effect is played on this GameObject; otherwise it
        // is played only at the current world position. Either way it is recorded under the
        // raising AnimationState.
        if ((eventData.eventFlags & VfxEventFlags.Attach) == VfxEventFlags.Attach) {
          vfx = VisualEffect.Play((GameObject)evt.objectReferenceParameter, gameObject);
        } else {
          vfx = VisualEffect.Play((GameObject)evt.objectReferenceParameter, transform.position);
        }

        AddVfxObject(evt.animationState, eventData.eventFlags, vfx);
        break;
      }

      // Finds the running instance by its "(Clone)" name, which Unity's Instantiate gives copies.
      // No match does nothing. Stop(true) is used here, and Kill below uses Stop(false).
      case VfxEventAction.Stop:
        if (!evt.objectReferenceParameter) {
          Logger.Error(GameLog.ANIMATION_EVENTS, "Attempted to stop a VFX Object on " + evt.animationState.name + " but no object was specified.");
          break;
        }
        if (allActiveVFXEvents.ContainsKey(evt.animationState)) {
          string objName = evt.objectReferenceParameter.name + "(Clone)";
          // FirstOrDefault on this struct list yields a default ManagedVfx whose vfx is null.
          // Remove then deletes the first entry whose fields are equal.
          ManagedVfx vfxToStop = allActiveVFXEvents[evt.animationState].FirstOrDefault(x => x.vfx.gameObject.name == objName);
          if (vfxToStop.vfx != null) {
            vfxToStop.vfx.Stop(true);
            allActiveVFXEvents[evt.animationState].Remove(vfxToStop);
          }
        }
        break;
      // Like Stop, a state with no tracked effects does nothing.
      case VfxEventAction.StopAll:
        if (allActiveVFXEvents.ContainsKey(evt.animationState)) {
          // Every tracked effect of this state is stopped, and the state is dropped from the
          // table.
          allActiveVFXEvents[evt.animationState].ForEach(f => f.vfx.Stop(true));
          allActiveVFXEvents.Remove(evt.animationState);
        }
        break;
      case VfxEventAction.Kill:
        if (!evt.objectReferenceParameter) {
          Logger.Error(GameLog.ANIMATION_EVENTS, "Attempted to kill a VFX Object on " + evt.animationState.name + " but no object was specified.");
          break;
        }
        if (allActiveVFXEvents.ContainsKey(evt.animationState)) {
          string objName = evt.objectReferenceParameter.name + "(Clone)";
          ManagedVfx vfxToStop = allActiveVFXEvents[evt.animationState].FirstOrDefault(x => x.vfx.gameObject.name == objName);
          if (vfxToStop.vfx != null) {
            vfxToStop.vfx.Stop(false);
            allActiveVFXEvents[evt.animationState].Remove(vfxToStop);
          }
        }
        break;
      case VfxEventAction.KillAll:
        if (allActiveVFXEvents.ContainsKey(evt.animationState)) {
          allActiveVFXEvents[evt.animationState].ForEach(g => g.vfx.Stop(false));
          allActiveVFXEvents.Remove(evt.animationState);
        }
        break;
    }
  }

  /// <summary>
  /// The state's list is created on first use, and later effects are appended in play order, which
  /// is the order Stop and Kill search.
  /// </summary>
  void AddVfxObject(AnimationState animState, VfxEventFlags vfxFlags, VisualEffect vfx) {
    var mvfx = new ManagedVfx(vfx, vfxFlags);

    if (allActiveVFXEvents.ContainsKey(animState)) {
      allActiveVFXEvents[animState].Add(mvfx);
    } else {
      allActiveVFXEvents.Add(animState, new List<ManagedVfx>() { mvfx });
    }
  }

  void UpdateVfx() {
    List<AnimationState> removeAnimStates = new List<AnimationState>();

    // For a disabled state, AutoStop takes precedence over AutoKill when both are set. Effects
    // with neither flag keep running but are no longer tracked.
    foreach (var animState in allActiveVFXEvents.Keys) {
      if (!animState.enabled) {
        // If the current anim State stops, we need to stop any VFX it had playing
        var vfxList = allActiveVFXEvents[animState];
        foreach (var vfx in vfxList) {
          if ((vfx.vfxFlags & VfxEventFlags.AutoStop) == VfxEventFlags.AutoStop) {
            vfx.vfx.Stop(true);
          } else if ((vfx.vfxFlags & VfxEventFlags.AutoKill) == VfxEventFlags.AutoKill) {
            vfx.vfx.Stop(false);
          }
        }

        removeAnimStates.Add(animState);
      }
    }

    removeAnimStates.ForEach(a => allActiveVFXEvents.Remove(a));
  }

  private AnimationController m_AnimationController;
  private CurrentSurfaceType m_CurrentSurfaceType;
  /// <summary>
  /// Unlike UpdateVfx, this ends tracked effects of every state, enabled or not, using the same
  /// flag rules, and then empties the table. Audio tracking is left untouched here.
  /// </summary>
  void OnDisable() {
    foreach (var animState in allActiveVFXEvents.Keys) {
      var vfxList = allActiveVFXEvents[animState];
      foreach (var vfx in vfxList) {
        if ((vfx.vfxFlags & VfxEventFlags.AutoStop) == VfxEventFlags.AutoStop) {
          vfx.vfx.Stop(true);
        } else if ((vfx.vfxFlags & VfxEventFlags.AutoKill) == VfxEventFlags.AutoKill) {
          vfx.vfx.Stop(false);
        }
      }
    }

    allActiveVFXEvents.Clear();
  }

  /////////////////////////
  ///// OTHER EVENTS //////
  /////////////////////////
  Dictionary<string, Transform> m_DecalTransformList = new Dictionary<string, Transform>(2);
  /// <summary>
  /// x names a child transform. Whatever FindChildTransformByName returns is cached in
  /// m_DecalTransformList, so each name is searched only once. Nothing happens without a
  /// SceneDecalConfig instance, and the footprint uses the surface type found in Init.
  /// </summary>
  void OnFootstep(string x) {
    var decalConfig = SceneDecalConfig.instance;
    if (decalConfig == null) {
      return;
    }
    if (!m_DecalTransformList.ContainsKey(x)) {
      m_DecalTransformList.Add(x, GameObjectExtensions.FindChildTransformByName(gameObject, x));
    }

    Transform t = m_DecalTransformList[x];
    decalConfig.AddFootprint(t, m_CurrentSurfaceType);
  }

  void OnDecal(AnimationEvent evt) {
    // as yields null for a missing or non-GameObject reference, so such events are ignored.
    GameObject decalPrefab = evt.objectReferenceParameter as GameObject;
    if (decalPrefab == null) {
      return;
    }

    Transform t = transform;
    // A blank string parameter places the decal under this object; otherwise the named child from
    // the shared cache is used.
    if (!StringUtils.IsNullOrWhiteSpace(evt.stringParameter)) {
      if (!m_DecalTransformList.ContainsKey(evt.stringParameter)) {
        m_DecalTransformList.Add(evt.stringParameter, GameObjectExtensions.FindChildTransformByName(gameObject, evt.stringParameter));
      }
      t = m_DecalTransformList[evt.stringParameter];
    }

    RaycastHit hitInfo;
    // The ray starts 1 unit above the point and is cast 3 units down, so it reaches ground from 1
    // above to 2 below. The ray tests the default raycast layers.
    if (Physics.Raycast(t.position + Vector3.up, Vector3.down, out hitInfo, 3.0f)) {
      // The child's yaw is passed only when a named child was used. For the object itself null is
      // passed, leaving the rotation to DecalManager.
      DecalManager.AddDecal(decalPrefab, hitInfo, t == transform ? (float?)null : t.eulerAngles.y);
    }
  }

  /// <summary>
  /// Until this runs, m_AnimationController is null, so OnAudioEvent skips the CanPlayAudioForClip
  /// check and footprints get no surface type.
  /// </summary>
  public void Init(AnimationController animController) {
    m_AnimationController = animController;
    m_CurrentSurfaceType = GetComponent<CurrentSurfaceType>();
  }

  /// <summary>
  /// Both tables are keyed by the raising AnimationState, so sounds and effects can be ended once
  /// that state is disabled.
  /// </summary>
  private Dictionary<AnimationState, HashSet<string>> allActiveAudioEvents = new Dictionary<AnimationState, HashSet<string>>();
  private Dictionary<AnimationState, List<ManagedVfx>> allActiveVFXEvents = new Dictionary<AnimationState, List<ManagedVfx>>();

  /// <summary>
  /// A state disabled between frames has its sounds stopped and its effects ended at the next
  /// Update.
  /// </summary>
  void Update() {
    UpdateAudio();
    UpdateVfx();
  }
}
