/*
 * Plays an audio clip that is loaded on demand from an asset bundle whose path can depend on the
 * current language. The bundle is requested either at initialisation or through the IPreloadable
 * preload call. The clip is fetched from the bundle on the first play request, and playback waits
 * until that load coroutine ends. While the load runs, the component reports itself active so its
 * updates continue. Destroy, setting a new clip, or a stop where unloading is enabled releases the
 * bundle and any clip taken from it.
 */
using System;
using System.Collections;

using UnityEngine;
using Logging;

[AddComponentMenu("Fabric/Components/Localised Audio Component")]
public class LocalisedAudioComponent : AudioComponent, IPreloadable
{
    /// <summary>
    /// Prefix of every bundle path; LoadBundle puts it in front of bundleName.
    /// </summary>
    public const string BundleDirectoryBase = "AudioClips/";
    /// <summary>
    /// Placeholder in bundleName that is replaced by the current language, e.g. bundleName
    /// "VO_[Lang]" with language "French" gives "AudioClips/VO_French".
    /// </summary>
    public const string LanguageTag = "[Lang]";
    /// <summary>
    /// Language used when TextManager.language is null or empty.
    /// </summary>
    public const string PrimaryLanguage = "English";
    [SerializeField]
    public string audioClipName;
    [SerializeField]
    public string bundleName;

    [SerializeField]
    public bool loadBundleOnInitialisation = true;

    /// <summary>
    /// Set by Preloadable_Preload; when true, the stop handlers unload the bundle once every
    /// instance has stopped.
    /// </summary>
    private bool unloadWhenDonePlaying = false;
    /// <summary>
    /// True while one LoadPlayInternal coroutine is loading the clip; other play requests wait on
    /// it, and IsComponentActive reports true meanwhile.
    /// </summary>
    private bool isLoadPlayInternalActive = false;
    /// <summary>
    /// Marks that AudioClip came from the bundle, so Unload releases it through BundleLoader; a
    /// clip given to SetAudioClip leaves this false and is not released there.
    /// </summary>
    private bool loadedFromBundle = false;
    private Bundle bundle;

    public string AudioClipReference
    {
        get
        {
            return this.audioClipName;
        }
        set
        {
            this.audioClipName = value;
        }
    }

    public override void Destroy()
    {
        // Unity's overloaded equality makes a component already destroyed by Unity compare equal
        // to null, so it skips the unload.
        if (this == null)
        {
            return;
        }
        Unload();
        base.Destroy();
    }

    protected override void OnInitialise(bool overwrite = false)
    {
        var audioSource = base.gameObject.GetComponent<UnityEngine.AudioSource>();
        if (audioSource)
        {
            Debug.LogWarning("Fabric: Adding an AudioSource and AudioComponent [" + base.name + "] in the same gameObject will impact performance, move AudioSource in a new gameObject underneath");
        }

        // When this is false, the bundle is first requested by LoadClip on the first play, and
        // ShouldUnloadWhenDone turns on unloading after stops.
        if (loadBundleOnInitialisation)
        {
            StartCoroutine(LoadBundle());
        }
        base.OnInitialise(overwrite);
    }

    // Get bundle, find language, load that version for the right localisation.
    public IEnumerator LoadBundle(UnityEngine.Object owner = null)
    {
        // Does nothing while a bundle is held; Unload clears it, so a later call rebuilds the path
        // and picks up a language change.
        if (bundle == null)
        {
            if (owner == null)
            {
                owner = this;
            }

            // Build bundle path name using AudioClips directory and current language.
            string name = BundleDirectoryBase + bundleName;
            string localisedName;
            if (name.Contains(LanguageTag))
            {
                string language = String.IsNullOrEmpty(TextManager.language) ? PrimaryLanguage : TextManager.language;
                localisedName = name.Replace(LanguageTag, language);
            }
            else
            {
                localisedName = name;
            }
            // The bundle is assigned before the coroutine's only yield, so it is set as soon as
            // the coroutine starts; the owner defaults to this component.
            bundle = BundleLoader.LoadAsync(owner, localisedName, int.MaxValue - 4);
        }

        yield break;
    }

    public IEnumerator LoadClip(UnityEngine.Object owner = null)
    {
        // A clip already present, whether loaded earlier or set directly, is played as it is.
        if (AudioClip == null)
        {
            // The entry name always ends with .wav: "Hello" becomes "Hello.wav" and "Hello.wav"
            // stays the same.
            string file = (audioClipName.EndsWith(".wav")) ? audioClipName : audioClipName + ".wav";
            loadedFromBundle = false;

            if (bundle == null)
            {
                yield return LoadBundle(owner);
            }

            if (bundle != null)
            {
                AudioClip clip;
                bool is3D;
                string error;

                // Polls once per frame until the loader reports that it has finished; only then
                // are clip, is3D and error read.
                while (!bundle.LoadAudioClipAsync(file, out clip, out is3D, out error))
                {
                    yield return null;
                }

                // On error, AudioClip stays null and loadedFromBundle stays false, so the waiting
                // play still reaches base.PlayInternal without a clip, and a later play tries the
                // load again.
                if (error != null)
                {
                    Logger.ErrorConcat( LibraryLog.FABRIC_EXTENSIONS, this, ": Error loading clip bundle \"", bundleName, "\" file \"", file, "\": ", error );
                }
                else
                {
                    loadedFromBundle = true;
                    AudioClip = clip;
                    clipIs3D = is3D;
                }
            }
        }
    }

    public void UnloadIfAllStopped()
    {
        // Any instance that is not in the Stopped state keeps the bundle loaded; with no
        // instances, it unloads at once.
        for (int i = 0; i < currentInstances.Count; ++i)
        {
            if (((AudioComponentInstance)(currentInstances[i]))._currentState != ComponentState.Stopped)
            {
                return;
            }
        }
        Unload();
    }

    public void Unload()
    {
        // Stopping the coroutines first halts any pending load or waiting play, which would
        // otherwise touch the bundle after it is dropped; the flag is cleared because the
        // coroutine that would clear it no longer runs.
        StopAllCoroutines();
        isLoadPlayInternalActive = false;
        if (bundle != null)
        {
            bundle.UnloadLazy();
            bundle = null;
        }

        if (loadedFromBundle)
        {
            BundleLoader.UnloadAsset(AudioClip);
            AudioClip = null;
        }
    }

    protected override void Reset(FabricInstance zComponentInstance)
    {
        base.Reset(zComponentInstance);
    }

    override internal void PlayInternal(FabricInstance zComponentInstance, float target, float curve, bool dontPlayComponents)
    {
        SetComponentActive(true);
        // The instance is marked as playing right away, although the real play waits for the clip
        // load to finish.
        zComponentInstance._componentStatus = Fabric.ComponentStatus.Playing;

        StartCoroutine(LoadPlayInternal(zComponentInstance, target, curve, dontPlayComponents));
    }

    internal IEnumerator LoadPlayInternal(FabricInstance zComponentInstance, float target, float curve, bool dontPlayComponents)
    {
        // Only the first caller loads the clip; later callers wait for its flag to clear and then
        // play with whatever clip it produced.
        if (isLoadPlayInternalActive)
        {
            while (isLoadPlayInternalActive)
            {
                yield return null;
            }
        }
        else
        {
            isLoadPlayInternalActive = true;
            yield return LoadClip();
            isLoadPlayInternalActive = false;
        }

        _PlayInternal(zComponentInstance, target, curve, dontPlayComponents);
    }

    void _PlayInternal(FabricInstance zComponentInstance, float target, float curve, bool dontPlayComponents)
    {
        base.PlayInternal(zComponentInstance, target, curve, dontPlayComponents);
    }

    public override bool UpdateInternal(Fabric.UpdateContext context)
    {
        base.UpdateInternal(context);
        // Returning IsComponentActive, which includes a load in progress, keeps the component
        // updated while it waits on the bundle.
        return IsComponentActive();
    }

    public override bool IsComponentActive()
    {
        return isLoadPlayInternalActive || base.IsComponentActive();
    }

    protected override void StopAudioComponent(AudioComponentInstance zComponentInstance)
    {
        base.StopAudioComponent(zComponentInstance);

        if (ShouldUnloadWhenDone())
        {
            UnloadIfAllStopped();
        }
    }

    override internal void StopInternal(FabricInstance zComponentInstance, bool stopNow, float target, float curve, double pauseTime = 0.0)
    {
        base.StopInternal(zComponentInstance, stopNow, target, curve, pauseTime);
        // Unloading in this method only follows an immediate stop.
        if (stopNow && ShouldUnloadWhenDone())
        {
            UnloadIfAllStopped();
        }
    }

    override public void SetAudioClip(AudioClip audioClip)
    {
        // Unload runs first, so a bundle clip being replaced is released; the flag is cleared
        // afterwards because the new clip does not come from the bundle.
        Unload();
        base.SetAudioClip(audioClip);
        loadedFromBundle = false;
    }

    private bool ShouldUnloadWhenDone()
    {
        // True when the bundle is not loaded at initialisation, or when the last preload asked for
        // unloading after play.
        return !loadBundleOnInitialisation || unloadWhenDonePlaying;
    }

    // Declaring support for IPreloadable interface where we tell it to load/unload
    public void Preloadable_Preload(bool unloadWhenFinishedPlaying)
    {
        this.unloadWhenDonePlaying = unloadWhenFinishedPlaying;
        StartCoroutine(LoadBundle());
    }

    public void Preloabable_Unload()
    {
        // Each instance is stopped through StopAudioComponent, which unloads once all instances
        // are stopped if ShouldUnloadWhenDone allows it.
        foreach (FabricInstance instance in currentInstances)
        {
            StopAudioComponent((AudioComponentInstance)instance);
        }
    }
}
