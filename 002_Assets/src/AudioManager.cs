/*
 * Routes game audio through a Fabric EventManager found in the scene and manages music tracks and
 * user volume. Every post first calls CheckLoaded, which runs a one-shot loader and then reports
 * whether an EventManager was found. Event names pass through AudioEventTags replacement, and the
 * FirstExisting overloads pick the first candidate name that the event manager lists. PlayMusic
 * records a requested track by adding an AudioRequire, and LateUpdateMusic promotes it to current
 * once its bundle has loaded. SuspendMusic fades a track out and keeps it so a later PlayMusic can
 * resume it. The three volume properties scale root Fabric components sorted into Sfx, Music and
 * Speech when loading.
 */
using Fabric;
using Jboy;
using Logging;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine;
using uLink;

// A wrapper around eventManager that provides a central point
// for audio event playing.
public class AudioManager : RegistrySingleton<AudioManager>
{
	public const string MAIN_PREFAB_PATH = "Assets/SharedWithServer/Prefabs/AudioManager.prefab";

    /// <summary>
    /// This is set once Load has run to its end. From then on CheckLoaded no longer runs the loader
    /// and just reports whether eventManager was found.
    /// </summary>
    private static bool hasTriedToLoad;

    /// <summary>
    /// This holds the Load enumerator while loading is in progress, so IsLoading is true exactly
    /// while it is non-null.
    /// </summary>
    private static IEnumerator<Void> loader;

    private static Fabric.EventManager eventManager = null;

    /// <summary>
    /// This set is built from eventManager._eventList on the first FirstExisting call with two or
    /// more candidates, and is then reused, so later additions to that list are not seen.
    /// </summary>
    private static HashSet<string> eventSet;

    /// <summary>
    /// currentTrackName is the track actually playing, and latestTrackName is the most recent
    /// request. They differ while a newly requested bundle loads, and LateUpdateMusic copies latest
    /// into current once it has loaded.
    /// </summary>
    private static string currentTrackName;

    private static string latestTrackName;

    /// <summary>
    /// These are the AudioRequire components on this object for the current and requested music
    /// bundles. They are the same object once a track has been promoted.
    /// </summary>
    private AudioRequire currentMusicRequireComponent;

    private AudioRequire latestMusicRequireComponent;

    private FabricComponent currentMusicComponent;

    private LayeredAudioComponent currentLayeredMusicComponent;

    /// <summary>
    /// These hold the layer names active on the current track, and the layers to apply to the
    /// requested track when it starts.
    /// </summary>
    private List<string> currentLayerNames = new List<string>();

    private List<string> latestLayerNames = new List<string>();

    /// <summary>
    /// Suspended tracks are stored by name. Each keeps its component, AudioRequire and layer names,
    /// so PlayMusic can resume it.
    /// </summary>
    private Dictionary<string, SuspendedMusic> suspendedMusicTracks = new Dictionary<string, SuspendedMusic>();

    /// <summary>
    /// This holds components fading out after suspension, which UpdateFadingMusic pauses once their
    /// fade reaches zero.
    /// </summary>
    private List<FabricComponent> fadingMusicTracks = new List<FabricComponent>();

    /// <summary>
    /// These are static fields changed in place, because USER_VOLUME is a struct and changes made
    /// through a copy would be lost.
    /// </summary>
    private static USER_VOLUME sfxVolume = USER_VOLUME.Create();

    private static USER_VOLUME musicVolume = USER_VOLUME.Create();

    private static USER_VOLUME speechVolume = USER_VOLUME.Create();

    /// <summary>
    /// Ensures the singleton has been loaded. Returns true if the instance is now available.
    /// </summary>
    public static bool CheckLoaded()
    {
        // Load has no yield return, so the first MoveNext runs it to the end and returns false.
        // One call therefore loads, clears loader and sets hasTriedToLoad. If no EventManager was
        // found, every later call returns false without searching again.
        if (!hasTriedToLoad)
        {
            if (loader == null)
            {
                loader = Load();
            }
            if (!loader.MoveNext())
            {
                loader = null;
                hasTriedToLoad = true;
            }
        }
        return eventManager != null;
    }

    /// <summary>
    /// Returns whether or not the singleton is being loaded.
    /// </summary>
    public static bool IsLoading()
    {
        return loader != null;
    }

    /// <summary>
    /// Finds the EventManager and initialises the user volume controls.
    /// </summary>
    private static IEnumerator<Void> Load()
    {
        // Find the EventManager in the scene.
        UnityEngine.Object[] eventManagers = FindObjectsOfType(typeof(Fabric.EventManager));
        if (eventManagers.Length == 0)
        {
            eventManagers = FindObjectsOfType(typeof(Fabric.EventManager));
            if (eventManagers.Length == 0)
            {
                yield break;
            }
        }
        // With several EventManagers an error is logged, and the first one FindObjectsOfType
        // returned is used.
        if (eventManagers.Length > 1)
        {
            Logging.Logger.Error(GameLog.AUDIO, "Too many Fabric.EventManagers!");
        }
        eventManager = ((Fabric.EventManager)eventManagers[0]);
        // A volume set before this point still applies, because AddRoot multiplies each root by
        // the stored value.
        InitialiseUserVolumeControls();
    }

    void OnEnable()
    {
        // The debug commands exist only while this component is enabled.
        RegisterDebugCommands();
    }

    void OnDisable()
    {
        UnregisterDebugCommands();
    }

    private static void RegisterDebugCommands()
    {
        DebugCommands.Register(DbgCmd.music, false, "Usage:\n'music on/off'\n'music play [track name]'\n'music suspend'\n'music suspend_and_play [track name]'",
            delegate (string a, uLink.NetworkPlayer b) {
                string[] args = DebugCommands.GetArgs(a);
                // args[0] is the subcommand. play passes args[2] as the layer only when there are
                // exactly three args. suspend_and_play suspends first, so the old track can be
                // resumed later. on and off remove or add the Mixer_NoMusic preset on
                // DynamicMixer, and anything else throws ArgumentException.
                switch (args[0])
                {
                case "play":
                    if (args.Length == 3)
                    {
                        AudioManager.PlayMusic(args[1], args[2]);
                        return "Requesting music " + args[1] + " layer " + args[2];
                    }
                    else
                    {
                        AudioManager.PlayMusic(args[1]);
                        return "Requesting music " + args[1];
                    }
                case "suspend":
                    AudioManager.SuspendMusic();
                    return "Suspending current music";
                case "suspend_and_play":
                    AudioManager.SuspendMusic();
                    AudioManager.PlayMusic(args[1]);
                    return "Suspending current music and requesting music " + args[1];
                case "on":
                    AudioManager.PostEvent("DynamicMixer", ActionType.RemovePreset, "Mixer_NoMusic");
                    return "Turning music on...";
                case "off":
                    AudioManager.PostEvent("DynamicMixer", ActionType.AddPreset, "Mixer_NoMusic");
                    return "Turning music off...";
                default:
                    throw new ArgumentException();
                }
            });

        DebugCommands.Register(DbgCmd.audio_event, false, "Usage:\n'audio_event [event name]'\nPosts a PlaySound event for given event name",
            delegate (string a, uLink.NetworkPlayer b) {
                string str = DebugCommands.GetArg(a, 0);
                // The event is posted on the audio listener's GameObject with important-to-player
                // parameters. A false result, such as when CheckLoaded fails, becomes the failure
                // message.
                return !AudioManager.PostEvent(str, FabricManager.Instance._audioListener.gameObject, InitParams_ImportantToPlayer) ? "Failed to post event! Maybe AudioManager isn't loaded yet." :
                    "Posted audio event " + str;
            });
    }

    private static void UnregisterDebugCommands()
    {
        DebugCommands.Unregister(DbgCmd.music);
        DebugCommands.Unregister(DbgCmd.audio_event);
    }

    /// <summary>
    /// Post an Event with no GameObject.
    /// </summary>
    /// <param name="e">The event to post.</param>
    /// <param name="defer">Optional - if set to true, the event will be queued for execution during Update, otherwise it will be executed immediately.</param>
    /// <returns>Returns true if the event was queued for playback, false otherwise.</returns>
    public static bool PostEvent(Fabric.Event e, bool defer = false)
    {
        if (!CheckLoaded())
        {
            return false;
        }
        // The event's name is rewritten in place with tags replaced against its parent GameObject,
        // so the caller's Event object is changed.
        e._eventName = AudioEventTags.GetEventNameWithTagsReplaced(e._eventName, e.parentGameObject);
        return eventManager.PostEvent(e, defer);
    }

    // Standard play sound API, accepts an event name, a parent GameObject and optional initialisation parameters.
    public static bool PostEvent(string eventName, GameObject gameObject = null, InitialiseParameters initParams = null)
    {
        // The plain overloads all follow this shape: if CheckLoaded fails they return false
        // without posting, and otherwise the name has its tags replaced against the given
        // GameObject.
        return CheckLoaded() && eventManager.PostEvent(AudioEventTags.GetEventNameWithTagsReplaced(eventName, gameObject), gameObject, initParams);
    }

    // Standard play sound API, accepts an event name, an event action and a parent GameObject.
    public static bool PostEvent(string eventName, ActionType callback, GameObject gameObject = null)
    {
        return CheckLoaded() && eventManager.PostEvent(AudioEventTags.GetEventNameWithTagsReplaced(eventName, gameObject), callback, gameObject);
    }

    // Standard play sound API, accepts an event name, an event action and a parameter object.
    public static bool PostEvent(string eventName, ActionType callback, object param)
    {
        // There is no GameObject here, so tags are replaced with null as the object.
        return CheckLoaded() && eventManager.PostEvent(AudioEventTags.GetEventNameWithTagsReplaced(eventName, null), callback, param);
    }

    // Standard play sound API, accepts an event name, an event action, a parameter object, a parent GameObject, optional initialisation parameters and a bool if the sound should be Defered.
    public static bool PostEvent(string eventName, ActionType callback, object param, GameObject gameObject, InitialiseParameters initParams = null, bool defer = false)
    {
        return CheckLoaded() && eventManager.PostEvent(AudioEventTags.GetEventNameWithTagsReplaced(eventName, gameObject), callback, param, gameObject, initParams, defer);
    }

    // finds which event name in possibleEventNames exists, or returns string Empty if none exist
    public static string FirstExisting(UnityEngine.Object owner, GameObject gameObject, IEnumerable<string> possibleEventNames, string errorMsgSuffix)
    {
        // errorMsgSuffix is passed in the eventNameEnd slot, so it is appended to every candidate
        // name rather than used in a message.
        return FirstExisting(owner, gameObject, string.Empty, possibleEventNames, errorMsgSuffix);
    }

    // finds which event name in possibleEventNames exists, or returns string Empty if none exist
    public static string FirstExisting(UnityEngine.Object owner, GameObject gameObject, string eventNameStart, IEnumerable<string> possibleEventNames, string eventNameEnd = "")
    {
        string eventNameStart_ = eventNameStart;
        string eventNameEnd_ = eventNameEnd;
        // The query is deferred and is evaluated each time FirstExisting enumerates it. For
        // example, start "Gun_", candidates Fire and Shot, and end "_3D" give "Gun_Fire_3D" and
        // then "Gun_Shot_3D".
        return FirstExisting(owner, gameObject, from eventNameMiddle in possibleEventNames select (eventNameStart_ + eventNameMiddle + eventNameEnd_));
    }

    // finds which event name in possibleEventNames exists, or returns string Empty if none exist
    public static string FirstExisting(UnityEngine.Object owner, GameObject gameObject, IEnumerable<string> possibleEventNames)
    {
        GameObject parentGameObject = gameObject;
        // It returns string.Empty when not loaded or when there are no candidates; a null or empty
        // list also logs an error pinned to owner.
        if (!CheckLoaded())
        {
            return string.Empty;
        }
        if (possibleEventNames == null)
        {
            ContextLogger.Print("Can't trigger audio event - list of possible event names is null! The asset where this can be configured is \"" + owner + "\" (click to ping).", LogSeverity.Error, owner);
            return string.Empty;
        }
        // Count() enumerates the sequence, and it is enumerated again below, so a deferred query
        // from a caller is evaluated more than once.
        var possibleEventNameCount = possibleEventNames.Count();
        if (possibleEventNameCount == 0)
        {
            ContextLogger.Print("Can't trigger audio event - list of possible event names is empty! The asset where this can be configured is \"" + owner + "\" (click to ping).",
                LogSeverity.Error, owner);
            return string.Empty;
        }
        possibleEventNames = from possibleEventName in possibleEventNames
                             select (AudioEventTags.GetEventNameWithTagsReplaced(possibleEventName, parentGameObject));
        // A single candidate is returned with tags replaced but without checking that it exists.
        // The existence check and its error happen only for two or more candidates.
        if (possibleEventNameCount == 1)
        {
            return possibleEventNames.First();
        }
        if (eventSet == null)
        {
            eventSet = new HashSet<string>(eventManager._eventList);
        }
        // Candidates are tried in the given order after tag replacement, and the first one present
        // in eventSet wins.
        foreach (string possibleEventName in possibleEventNames)
        {
            if (eventSet.Contains(possibleEventName))
            {
                return possibleEventName;
            }
        }
        // When none of them exist, the error lists the tag-replaced names and string.Empty is
        // returned.
        ContextLogger.Print("Can't trigger audio event - at least one of the following events must exist: " +
            possibleEventNames.ListToStringQuoted() + ". The asset where this can be configured is \"" + owner + "\" (click to ping).", LogSeverity.Error, null);
        return string.Empty;
    }

    // tries to play any one of possibleEventNames, or nothing if none exist
    public static bool PostEvent(UnityEngine.Object owner, string eventNameStart, string[] possibleEventNames, string errorMsgSuffix, GameObject gameObject = null, InitialiseParameters initParams = null)
    {
        // These overloads forward errorMsgSuffix to FirstExisting as the name end and post
        // whatever name it returns.
        return CheckLoaded() && eventManager.PostEvent(
            FirstExisting(owner, gameObject, eventNameStart, possibleEventNames, errorMsgSuffix),
            gameObject, initParams);
    }

    // tries to play any one of possibleEventNames, or nothing if none exist
    public static bool PostEvent(UnityEngine.Object owner, string eventNameStart, string[] possibleEventNames, string errorMsgSuffix, ActionType callback, GameObject gameObject = null)
    {
        return CheckLoaded() && eventManager.PostEvent(
            FirstExisting(owner, gameObject, eventNameStart, possibleEventNames, errorMsgSuffix),
            callback, gameObject);
    }

    // tries to play any one of possibleEventNames, or nothing if none exist
    public static bool PostEvent(UnityEngine.Object owner, string eventNameStart, string[] possibleEventNames, string errorMsgSuffix, ActionType callback, object param)
    {
        return CheckLoaded() && eventManager.PostEvent(
            FirstExisting(owner, null, eventNameStart, possibleEventNames, errorMsgSuffix),
            callback, param);
    }

    // tries to play any one of possibleEventNames, or nothing if none exist
    public static bool PostEvent(UnityEngine.Object owner, string eventNameStart, string[] possibleEventNames, string errorMsgSuffix, ActionType callback, object param, GameObject gameObject, InitialiseParameters initParams = null, bool defer = false)
    {
        return CheckLoaded() && eventManager.PostEvent(
            FirstExisting(owner, gameObject, eventNameStart, possibleEventNames, errorMsgSuffix),
            callback, param, gameObject, initParams, defer);
    }

    // finds event "eventMame" if exists, otherwise finds first possible replacement that exists, possibly returning specified default
    public static string FirstExisting(UnityEngine.Object owner, GameObject gameObject, string eventName, string eventNameStart, string[] possibleReplacements, string eventNameEnd)
    {
        string eventNameStart_ = eventNameStart;
        string eventNameEnd_ = eventNameEnd;
        // A null or empty replacement list logs an error and returns eventName unchanged.
        if (possibleReplacements == null)
        {
            ContextLogger.Print("Legacy event name \"" + eventName + "\" needs replacing, but the list of possible replacements is null! The new events will take the form \""
                + eventNameStart + "..." + eventNameEnd + "\". The asset where this can be configured is \"" + owner + "\" (click to ping).", LogSeverity.Error, owner);
            return eventName;
        }
        if (possibleReplacements.Length == 0)
        {
            ContextLogger.Print("Legacy event name \"" + eventName + "\" needs replacing, but the list of possible replacements is empty! The new events will take the form \""
                + eventNameStart + "..." + eventNameEnd + "\". The asset where this can be configured is \"" + owner + "\" (click to ping).", LogSeverity.Error, owner);
            return eventName;
        }
        // The candidates are the wrapped replacements followed by eventName itself, so there are
        // always at least two and the existence check always runs. With eventName "Jump", start
        // "Bot_", replacements JumpA and JumpB, and end "", the order is "Bot_JumpA", "Bot_JumpB",
        // "Jump".
        return FirstExisting(owner, gameObject, possibleReplacements.Select((string x) => eventNameStart_ + x + eventNameEnd_).Concat(new string[] { eventName }));
    }

    // tries to play event "eventName", otherwise plays any one of possibleReplacements if exist, otherwise plays nothing, eventName is added between eventNameStart and eventMameEnd
    public static bool PostEvent(UnityEngine.Object owner, string eventName, string eventNameStart, string[] possibleReplacements, string eventNameEnd, GameObject gameObject = null, InitialiseParameters initParams = null)
    {
        // The name is resolved through the replacement-aware FirstExisting above and then posted;
        // if not loaded, it returns false without posting.
        return CheckLoaded() && eventManager.PostEvent(FirstExisting(owner, gameObject, eventName, eventNameStart, possibleReplacements, eventNameEnd), gameObject, initParams);
    }

    // tries to play event "eventName", otherwise plays any one of possibleReplacements if exist, otherwise plays nothing, eventName is added between eventNameStart and eventMameEnd
    public static bool PostEvent(UnityEngine.Object owner, string eventName, string eventNameStart, string[] possibleReplacements, string eventNameEnd, ActionType callback, GameObject gameObject = null)
    {
        return CheckLoaded() && eventManager.PostEvent(FirstExisting(owner, gameObject, eventName, eventNameStart, possibleReplacements, eventNameEnd), callback, gameObject);
    }

    // tries to play event "eventName", otherwise plays any one of possibleReplacements if exist, otherwise plays nothing, eventName is added between eventNameStart and eventMameEnd
    public static bool PostEvent(UnityEngine.Object owner, string eventName, string eventNameStart, string[] possibleReplacements, string eventNameEnd, ActionType callback, object param)
    {
        return CheckLoaded() && eventManager.PostEvent(FirstExisting(owner, null, eventName, eventNameStart, possibleReplacements, eventNameEnd), callback, param);
    }

    // tries to play event "eventName", otherwise plays any one of possibleReplacements if exist, otherwise plays nothing, eventName is added between eventNameStart and eventMameEnd
    public static bool PostEvent(UnityEngine.Object owner, string eventName, string eventNameStart, string[] possibleReplacements, string eventNameEnd, ActionType callback, object param, GameObject gameObject, InitialiseParameters initParams = null, bool defer = false)
    {
        return CheckLoaded() && eventManager.PostEvent(FirstExisting(owner, gameObject, eventName, eventNameStart, possibleReplacements, eventNameEnd), callback, param, gameObject, initParams, defer);
    }

    // Update the value of a previously-defined parameter.
    public static bool SetParameter(string param, string param2, float value, GameObject gameObject = null)
    {
        // It returns true once the call is forwarded, which does not tell whether the parameter
        // exists.
        if (CheckLoaded())
        {
            eventManager.SetParameter(param, param2, value, gameObject);
            return true;
        }
        return false;
    }

    void LateUpdate()
    {
        // Music changes requested during the frame are applied here, after Update.
        LateUpdateMusic();
    }

    /// <summary>
    /// Stops any currently playing music (as in, returns to silence).
    /// </summary>
    /// <returns>Returns the name of the track that was just stopped, or null if there was none.</returns>
    public static string StopMusic()
    {
        // Passing null takes the empty-name branch of PlayMusic2, which stops the current
        // component and clears both track names.
        return PlayMusic(null);
    }

    /// <summary>
    /// Plays (in other words, switches to) a music track, using fading if supported.
    /// </summary>
    /// <param name="musicName">Comment name of Fabric bank containing music (a bank with only music).</param>
    /// <param name="layer">Optional name of a single layer to play.</param>
    /// <returns>Returns the name of the track that was just switched from, or null if there was none.</returns>
    public static string PlayMusic(string musicName, string layer = null)
    {
        // This goes through the singleton instance, because music state lives in instance fields.
        return instance.PlayMusic2(musicName, layer);
    }

    public static void EnableMusicLayer(string musicName, string layer)
    {
        instance.EnableMusicLayer2(musicName, layer);
    }

    public static void DisableMusicLayer(string musicName, string layer)
    {
        instance.DisableMusicLayer2(musicName, layer);
    }

    /// <summary>
    /// Suspends and fades out any currently playing music track. The music may be resumed by calling PlayMusic with the returned track name.
    /// </summary>
    /// <returns>Returns the name of the track that was suspended, or null if there was none.</returns>
    public static string SuspendMusic()
    {
        return instance.SuspendMusic2();
    }

    private string PlayMusic2(string musicName, string layer)
    {
        // This returns the previous request, not necessarily what was audible: while a switch is
        // pending, latestTrackName names the loading track.
        string previousTrackName = latestTrackName;
        // Null and empty are treated alike, so StopMusic while already silent changes nothing
        // here. A different name destroys both music AudioRequires, but the old component keeps
        // playing until LateUpdateMusic replaces it.
        if ((musicName ?? string.Empty) != (latestTrackName ?? string.Empty))
        {
            if (latestMusicRequireComponent != null)
            {
                Destroy(latestMusicRequireComponent);
                latestMusicRequireComponent = null;
            }
            if (currentMusicRequireComponent != null)
            {
                Destroy(currentMusicRequireComponent);
                currentMusicRequireComponent = null;
            }
            if (string.IsNullOrEmpty(musicName))
            {
                if (currentMusicComponent != null)
                {
                    currentMusicComponent.Stop();
                    currentMusicComponent = null;
                }
                currentTrackName = latestTrackName = musicName;
                currentMusicRequireComponent = null;
                currentLayeredMusicComponent = null;
                currentLayerNames.Clear();
                latestLayerNames.Clear();
            }
            else
            {
                // A suspended track resumes at once. Any other name gets a new AudioRequire for
                // its bundle and becomes the pending latest track.
                if (IsSuspendedMusic(musicName))
                {
                    ResumeSuspendedMusic(musicName);
                }
                else
                {
                    latestMusicRequireComponent = gameObject.AddComponent<AudioRequire>();
                    latestMusicRequireComponent.BundleName = musicName;
                    latestTrackName = musicName;
                    latestLayerNames.Clear();
                    if (!string.IsNullOrEmpty(layer))
                    {
                        latestLayerNames.Add(layer);
                    }
                }
            }
        }
        // A layer for the playing track is switched synced, replacing the recorded layer names. A
        // layer for the pending track is queued instead. For example, after PlayMusic("A") and
        // then PlayMusic("B", "Drums"), Drums waits in latestLayerNames until B is promoted.
        if (!string.IsNullOrEmpty(layer) && !string.IsNullOrEmpty(musicName))
        {
            if (musicName == currentTrackName)
            {
                if (currentLayeredMusicComponent != null)
                {
                    currentLayeredMusicComponent.SwitchLayersSynced(layer);
                }
                else
                {
                    Debug.LogError("A music layer was requested, but current music '" + currentTrackName + "' has no LayeredAudioComponent!");
                }
                currentLayerNames.Clear();
                currentLayerNames.Add(layer);
            }
            else if (musicName == latestTrackName)
            {
                latestLayerNames.Clear();
                latestLayerNames.Add(layer);
            }
        }
        return previousTrackName;
    }

    /// <summary>
    /// This adds a layer without removing others. On the current track it is switched on synced,
    /// and on the pending track it is queued; repeated names are ignored. A track that is neither
    /// current nor pending is ignored without a message, while an empty name or layer logs a
    /// warning.
    /// </summary>
    private void EnableMusicLayer2(string musicName, string layer)
    {
        if (!string.IsNullOrEmpty(musicName) && !string.IsNullOrEmpty(layer))
        {
            if (musicName == currentTrackName)
            {
                if (!currentLayerNames.Contains(layer))
                {
                    if (currentLayeredMusicComponent != null)
                    {
                        currentLayeredMusicComponent.SetLayerActiveSynced(layer, true);
                        currentLayerNames.Add(layer);
                    }
                    else
                    {
                        Debug.LogError("A music layer was requested, but current music '" + currentTrackName + "' has no LayeredAudioComponent!");
                    }
                }
            }
            else if (musicName == latestTrackName)
            {
                if (!latestLayerNames.Contains(layer))
                {
                    latestLayerNames.Add(layer);
                }
            }
        }
        else
        {
            Debug.LogWarning("Ignoring music layer request because the music track '" + musicName + "' is not currently playing or requested!");
        }
    }

    /// <summary>
    /// This mirrors EnableMusicLayer2: it turns a layer off on the current track or removes it from
    /// the pending list.
    /// </summary>
    private void DisableMusicLayer2(string musicName, string layer)
    {
        if (!string.IsNullOrEmpty(musicName) && !string.IsNullOrEmpty(layer))
        {
            if (musicName == currentTrackName)
            {
                if (currentLayerNames.Contains(layer))
                {
                    if (currentLayeredMusicComponent != null)
                    {
                        currentLayeredMusicComponent.SetLayerActiveSynced(layer, false);
                        currentLayerNames.Remove(layer);
                    }
                    else
                    {
                        Debug.LogError("A music layer disable was requested, but current music '" + currentTrackName + "' has no LayeredAudioComponent!");
                    }
                }
            }
            else if (musicName == latestTrackName)
            {
                if (latestLayerNames.Contains(layer))
                {
                    latestLayerNames.Remove(layer);
                }
            }
        }
        else
        {
            Debug.LogWarning("Ignoring music layer disable request because the music track '" + musicName + "' is not currently playing or requested!");
        }
    }

    private string SuspendMusic2()
    {
        string suspendedTrackName = null;
        // Only a playing track that is not already suspended can be suspended; otherwise null is
        // returned and nothing changes.
        if (!string.IsNullOrEmpty(currentTrackName) && currentMusicComponent != null && !suspendedMusicTracks.ContainsKey(currentTrackName))
        {
            suspendedTrackName = currentTrackName;
            SuspendedMusic suspension = new SuspendedMusic();
            suspendedMusicTracks.Add(currentTrackName, suspension);
            suspension.name = currentTrackName;
            suspension.fabricComponent = currentMusicComponent;
            // The AudioRequire moves into the suspension instead of being destroyed, so resuming
            // needs no new bundle request.
            suspension.audioRequire = currentMusicRequireComponent;
            suspension.layerNames = new List<string>(currentLayerNames);
            suspension.fabricComponent.FadeOut(suspension.fabricComponent.FadeOutTime, suspension.fabricComponent.FadeOutCurve);
            fadingMusicTracks.Add(suspension.fabricComponent);
            // When no switch is pending, the latest fields refer to the same track, so they are
            // cleared too. Otherwise the pending request stays, and LateUpdateMusic will still
            // start it.
            if (latestMusicRequireComponent == currentMusicRequireComponent)
            {
                latestMusicRequireComponent = null;
                latestTrackName = null;
            }
            currentTrackName = null;
            currentMusicRequireComponent = null;
            currentMusicComponent = null;
            currentLayeredMusicComponent = null;
            currentLayerNames.Clear();
        }
        return suspendedTrackName;
    }

    /// <summary>
    /// This stops whatever is current, unpauses the suspended component and fades it in. It then
    /// restores the track as both current and latest, so LateUpdateMusic sees no switch.
    /// </summary>
    private void ResumeSuspendedMusic(string musicname)
    {
        SuspendedMusic suspension = GetSuspendedMusic(musicname);
        if (suspension != null)
        {
            if (currentMusicComponent != null)
            {
                currentMusicComponent.Stop();
                currentMusicComponent = null;
            }
            suspension.fabricComponent.Pause(null, false);
            suspension.fabricComponent.FadeIn(suspension.fabricComponent.FadeInTime, suspension.fabricComponent.FadeInCurve);
            currentTrackName = latestTrackName = musicname;
            currentLayerNames = new List<string>(suspension.layerNames);
            latestLayerNames = new List<string>(suspension.layerNames);
            currentMusicRequireComponent = latestMusicRequireComponent = suspension.audioRequire;
            currentMusicComponent = suspension.fabricComponent;
            currentLayeredMusicComponent = currentMusicComponent as LayeredAudioComponent;
            suspendedMusicTracks.Remove(musicname);
        }
    }

    private SuspendedMusic GetSuspendedMusic(string musicName)
    {
        SuspendedMusic musicSuspension = null;
        suspendedMusicTracks.TryGetValue(musicName, out musicSuspension);
        return musicSuspension;
    }

    private bool IsSuspendedMusic(string musicName)
    {
        return suspendedMusicTracks.ContainsKey(musicName);
    }

    public static LayeredAudioComponent CurrentLayeredMusic()
    {
        return instance.currentLayeredMusicComponent;
    }

    private void LateUpdateMusic()
    {
        // Promotion waits for the requested bundle to finish loading, and until then the old track
        // keeps playing.
        if (latestTrackName != currentTrackName && latestMusicRequireComponent.HasLoaded)
        {
            if (currentMusicComponent != null)
            {
                currentMusicComponent.Stop();
                currentMusicComponent = null;
            }
            currentLayeredMusicComponent = null;
            Dictionary<string, FabricComponent> loadedComponents = latestMusicRequireComponent.LoadedComponents;
            // The bundle must hold exactly one Fabric component. Otherwise an error is logged and
            // nothing plays, but the names are still promoted, so this branch does not repeat
            // every frame.
            if (loadedComponents.Count != 1)
            {
                Logging.Logger.Error(GameLog.AUDIO, "Bundle for music track \"" + latestTrackName + "\" contains " + loadedComponents.Count + " Fabric components - expected one!");
            }
            else
            {
                currentMusicComponent = loadedComponents.First().Value;
                if (currentMusicComponent is LayeredAudioComponent)
                {
                    currentLayeredMusicComponent = (LayeredAudioComponent)currentMusicComponent;
                }
                // Requested layers are set before Play, so the track starts with them.
                if (latestLayerNames.Count > 0)
                {
                    if (currentLayeredMusicComponent != null)
                    {
                        currentLayeredMusicComponent.SetInitialLayers(latestLayerNames);
                    }
                    else
                    {
                        Debug.LogError("Music layers were requested, but current music '" + currentTrackName + "' has no LayeredAudioComponent!");
                    }
                }
                currentMusicComponent.Play(eventManager.gameObject);
            }
            currentTrackName = latestTrackName;
            currentLayerNames = new List<string>(latestLayerNames);
            currentMusicRequireComponent = latestMusicRequireComponent;
        }
        UpdateFadingMusic();
    }

    private void UpdateFadingMusic()
    {
        foreach (FabricComponent componentForUnloading in fadingMusicTracks)
        {
            if (componentForUnloading != null)
            {
                foreach (ComponentInstance cobb in componentForUnloading.currentInstances)
                {
                    // An instance whose fade has reached a target of zero has finished fading out,
                    // so it is paused and can be resumed later.
                    if (cobb._fadeParameter.HasReachedTarget() && cobb._fadeParameter.GetTarget() == 0f)
                    {
                        componentForUnloading.Pause(cobb, true);
                    }
                }
            }
        }
        // A component leaves the list when it is destroyed or when every instance's fade has
        // reached its target, including a resumed track that has faded back in.
        fadingMusicTracks.RemoveAll((FabricComponent component) => component == null || component.currentInstances.All((ComponentInstance a) => a._fadeParameter.HasReachedTarget()));
    }

    public static float SfxVolume
    {
        get { return sfxVolume.Value; }
        // Setting a volume rescales every registered root at once.
        set { sfxVolume.Value = value; }
    }

    public static float MusicVolume
    {
        get { return musicVolume.Value; }
        set { musicVolume.Value = value; }
    }

    public static float SpeechVolume
    {
        get { return speechVolume.Value; }
        set { speechVolume.Value = value; }
    }

    private struct USER_VOLUME
    {
        public static USER_VOLUME Create()
        {
            // A volume starts at full scale with no roots; roots are added while loading.
            return new USER_VOLUME() { value = 1.0f, roots = new List<UserVolumeRoot>() };
        }

        /// <summary>
        /// This records the component's volume at registration and applies the current multiplier,
        /// so a root at 0.8 with the multiplier at 0.5 plays at 0.4.
        /// </summary>
        public void AddRoot(FabricComponent component)
        {
            roots.Add(new UserVolumeRoot(component, component.Volume));
            component.Volume *= value;
        }

        public float Value
        {
            get { return value; }
            // Volumes are recomputed from the recorded originals, so changes do not compound: 0.8
            // scaled by 0.5 gives 0.4, and setting 1.0 gives 0.8 again.
            set
            {
                this.value = value;
                foreach (UserVolumeRoot root in roots)
                {
                    root.component.Volume = root.originalVolume * value;
                }
            }
        }

        private float value;

        private List<UserVolumeRoot> roots;
    }

    private struct UserVolumeRoot
    {
        public UserVolumeRoot(FabricComponent component, float originalVolume)
        {
            this.component = component;
            this.originalVolume = originalVolume;
        }

        public readonly FabricComponent component;

        public readonly float originalVolume;
    }

    /// <summary>
    /// NotYetKnown and Mixed are only used while categorising. marker.category is cast by its
    /// underlying value, so the first three members must line up with the marker's values.
    /// </summary>
    private enum UserVolumeCategoryImpl
    {
        Sfx,
        Music,
        Speech,
        NotYetKnown,
        Mixed
    }

    private static void InitialiseUserVolumeControls()
    {
        FabricComponent[] roots = FabricManager.Instance.GetComponents();
        UserVolumeCategoryImpl defaultCategory = UserVolumeCategoryImpl.Sfx;
        // The walk starts at the FabricManager, with Sfx as the category for anything unmarked.
        CategoriseComponents(FabricManager.Instance, roots, defaultCategory);
    }

    /// <summary>
    /// Returns the category if the component and all its children are of the same category; otherwise, returns UserVolumeCategoryImpl.Mixed.
    /// Registers all root components with a category.
    /// </summary>
    private static UserVolumeCategoryImpl CategoriseComponents(UnityEngine.MonoBehaviour monoBehaviour, FabricComponent[] children, UserVolumeCategoryImpl inheritedDefaultCategory)
    {
        UserVolumeCategoryMarker marker = monoBehaviour.GetComponent<UserVolumeCategoryMarker>();
        if (marker != null)
        {
            // A marker sets the default for this node and everything below it.
            inheritedDefaultCategory = (UserVolumeCategoryImpl)marker.category;
        }
        UserVolumeCategoryImpl fabricComponentCategory = UserVolumeCategoryImpl.NotYetKnown; // "NotYetKnown" is the initial value here only; after an element, it will be the category of the children if they're all in the same category.
        UserVolumeCategoryImpl[] childCategories = new UserVolumeCategoryImpl[children.Length];
        for (int childIndex = 0; childIndex < children.Length; ++childIndex)
        {
            childCategories[childIndex] = CategoriseComponents(children[childIndex], children[childIndex].GetChildComponents(), inheritedDefaultCategory);
            if (fabricComponentCategory == UserVolumeCategoryImpl.NotYetKnown)
            {
                fabricComponentCategory = childCategories[childIndex];
            }
            else if (childCategories[childIndex] != fabricComponentCategory)
            {
                fabricComponentCategory = UserVolumeCategoryImpl.Mixed;
            }
        }
        // A node with no children takes the inherited default.
        if (fabricComponentCategory == UserVolumeCategoryImpl.NotYetKnown)
        {
            fabricComponentCategory = inheritedDefaultCategory;
        }

        // Volume is applied at the highest node whose subtree shares one category. A Mixed node
        // registers each child as a root, and the FabricManager always registers its direct
        // children. For example, a group holding a Music track and a Speech track is Mixed, so the
        // two become separate Music and Speech roots. A group of two Music tracks instead returns
        // Music and is registered further up.
        if (fabricComponentCategory == UserVolumeCategoryImpl.Mixed || monoBehaviour == FabricManager.Instance)
        {
            for (int childIndex = 0; childIndex < children.Length; ++childIndex)
            {
                AddCategoryRoot(childCategories[childIndex], children[childIndex]);
            }
        }
        return fabricComponentCategory;
    }

    private static void AddCategoryRoot(UserVolumeCategoryImpl root, FabricComponent component)
    {
        // Mixed children match none of these checks and are not registered; their own children
        // were registered one level down.
        if (root == UserVolumeCategoryImpl.Sfx)
        {
            sfxVolume.AddRoot(component);
        }
        if (root == UserVolumeCategoryImpl.Music)
        {
            musicVolume.AddRoot(component);
        }
        if (root == UserVolumeCategoryImpl.Speech)
        {
            speechVolume.AddRoot(component);
        }
    }

    public static bool IsEventActive(string eventName, GameObject gameObject = null)
    {
        // This goes to Fabric.EventManager.Instance directly, and does not call CheckLoaded or
        // replace tags.
        return Fabric.EventManager.Instance.IsEventActive(eventName, gameObject);
    }

    public static InitialiseParameters InitParams_ImportantToPlayer
    {
        // A new InitialiseParameters is built on every read, so callers can change the returned
        // object without affecting others.
        get
        {
            InitialiseParameters initParams = new InitialiseParameters();
            initParams._importantToPlayer.Value = true;
            return initParams;
        }
    }

    /// <summary>
    /// A snapshot of a suspended track, held in suspendedMusicTracks until ResumeSuspendedMusic
    /// restores it.
    /// </summary>
    public class SuspendedMusic
    {
        public string name;

        public FabricComponent fabricComponent;

        public AudioRequire audioRequire;

        public List<string> layerNames;
    }
}
