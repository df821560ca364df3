/*
 * Streams a movie from a URL into a MovieTexture and plays it on the object's UITexture, with its
 * audio going through the AudioSource. LoadMovie opens a WWW stream and runs LoadMovieInt, which
 * waits until the texture is ready and then reports through onLoaded or starts playback itself.
 * PlayMovie runs PlayMovieInt, which binds a material copy, starts video and audio, suspends
 * background music and waits for the end. StopVideo and StopStreamAndDispose tear this down on
 * stop, reload, disable and destroy. Progress, loading, playing and finished state are published
 * through events and TUUIDataStore keys.
 */
using System.Collections;
using System;
using System.Diagnostics;
using Logging;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[RequireComponent(typeof(AudioSource))]
public class TUUIStreamMovie : MonoBehaviour
{
    public delegate void ProgressChangeDelegate(float newProgress);
    public event ProgressChangeDelegate onProgressChanged;

    const string webCdnMoviePath = "/assets/game/videos";

    [Range(0f, 1f)]
    public float movieVolume = 1f;
    public bool loop;
    public bool keepPixelPerfect;

    bool playing;
    bool loaded;
    bool paused;
    string suspendedMusic;
    Material mMat;
    MovieTexture movieTexture;
    WWW stream;

    public event Action<bool> onLoaded;
    public event Action onStartedPlaying;
    public event Action onStoppedPlaying;

    /// <summary>
    /// Joins the CDN base, the video path and the name, adding a slash only when the name lacks
    /// one: "intro.ogv" and "/intro.ogv" both end in "/assets/game/videos/intro.ogv".
    /// </summary>
    public static string BuildMovieUrl(string movieName)
    {
        if (movieName.IsNullOrWhiteSpace())
        {
            Logger.WarningConcat(GameLog.INTERFACES,
                "Unable to build movie Url for invalid movie name: ",
                movieName,
                Environment.NewLine,
                new StackTrace());
            // Null or whitespace names are logged with a stack trace and returned as given.
            return movieName;
        }

        string urlString;

        // Without a ClientLoader instance the address comes from freshly built (default) ClientParameters.
        if (ClientLoader.Instance != null)
        {
            urlString = ClientLoader.Instance.GetWebCdnAddress();
        }
        else
        {

            urlString = new ClientParameters().webCdnAddress;
        }

        urlString += webCdnMoviePath;

        if (!movieName.StartsWith(@"/"))
        {
            urlString += '/';
        }

        urlString += movieName;

        return urlString;
    }

    //
    // MONOBEHAVIOUR CONTROLS
    //

    void Start()
    {
    }

    //
    // MOVIE CONTROLS
    //

    public void PlayMovie()
    {
        if (playing)
        {
            Logger.Error(GameLog.INTERFACES, "Movie is already playing");
            return;
        }

        // Before loading completes, or after a failed load, the call does nothing and reports
        // nothing.
        if (loaded)
        {
            StartCoroutine(PlayMovieInt());
        }
    }

    public void LoadMovie(string url, bool autoplay = false)
    {
        Logger.InfoConcat(GameLog.INTERFACES, "Loading movie: ", url);

        // Any previous stream, texture and playback are released first, so even a null or empty
        // url leaves the component unloaded.
        StopStreamAndDispose();

        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        // Clears the finished flag for the new movie; the error path sets it back to true.
        TUUIDataStore.instance.SetValue("Movie.Finished", false);

        stream = new WWW(url);

        StartCoroutine(LoadMovieInt(autoplay));
    }

    void UpdateProgress(float p)
    {
        if (onProgressChanged != null)
        {
            onProgressChanged(p);
        }
    }

    IEnumerator LoadMovieInt(bool autoplay)
    {
        TUUIDataStore.instance.SetValue("Movie.Loading", true);
        movieTexture = stream.movie;

        // Stays true when the stream has no movie texture; otherwise it becomes true only if the
        // download finishes before the texture is ready to play.
        bool error = true;

        if (movieTexture != null)
        {
            error = false;

            while (!movieTexture.isReadyToPlay)
            {
                //
                // Wait for movie to load.
                //
                if (stream.isDone)
                {
                    error = true;
                    break;
                }

                // Reports download progress in the 0 to 1 range once per frame while waiting.
                UpdateProgress(stream.progress);
                yield return null;
            }
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        TUUIDataStore.instance.SetValue("Movie.Loading", false);

        if (error)
        {
            // error loading movie
            Logger.Error(GameLog.INTERFACES, "Error encountered. Aborting movie");
            StopStreamAndDispose();
            TUUIDataStore.instance.SetValue("Movie.Finished", true);
            if (onLoaded != null)
            {
                onLoaded.Invoke(false);
            }
        }
        else
        {
            // Only this success path sets loaded, which PlayMovie, Pause and Resume require.
            loaded = true;
            if (onLoaded != null)
            {
                onLoaded.Invoke(true);
            }
            if (autoplay)
            {
                // trigger movie to play immediately after loading is done
                PlayMovie();
            }
        }
    }


    IEnumerator PlayMovieInt()
    {
        movieTexture.loop = loop;
        UITexture ut = GetComponent<UITexture>();
        ut.enabled = true;

        // Create a copy of the material so the changes don't persist outside play mode
        if (ut.material == null)
        {
            // Without a material on the widget, a new one is built from the Unlit/Transparent
            // Colored shader.
            mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
        }
        else
        {
            mMat = new Material(ut.material);
        }
        ut.material = mMat;

        mMat.mainTexture = movieTexture;

        if (keepPixelPerfect)
        {
            ut.MakePixelPerfect();
        }

        audio.clip = movieTexture.audioClip;
        movieTexture.Play();
        audio.volume = movieVolume;
        audio.Play();
        if (onStartedPlaying != null)
        {
            onStartedPlaying();
        }
        playing = true;
        // Tell CM that movie is playing.
        if (TUUIDataStore.instance != null)
        {
            TUUIDataStore.instance.SetValue("Movie.Playing", true);
        }
        
        // The returned music name is kept so StopVideo can resume it.
        suspendedMusic = AudioManager.SuspendMusic();

        // Wait till movie is complete.
        while (movieTexture != null && movieTexture.isPlaying || paused)
        {
            yield return null;
        }
        // Automatically stop and release resources at the end.
        StopVideo();
    }

    public void StopVideo(bool disable = false)
    {
        print("Stopping the vid");

        if (movieTexture != null)
        {
            movieTexture.Stop();
        }

        if (audio != null)
        {
            audio.Stop();
        }

        if (TUUIDataStore.instance != null)
        {
            TUUIDataStore.instance.SetValue("Movie.Finished", true);
            TUUIDataStore.instance.SetValue("Movie.Playing", false);
        }

        // Events fire only on a real transition from playing to stopped, so repeated StopVideo
        // calls raise onStoppedPlaying once.
        if (playing)
        {
            playing = false;
            if (onStoppedPlaying != null)
            {
                onStoppedPlaying();
            }
        }

        if (disable)
        {
            GetComponent<UITexture>().enabled = false;
        }

        if (mMat != null)
        {
            Destroy(mMat);
        }

        TUUIDataStore.instance.SetValue("Movie.Loading", false);

        // Ends any running load or play coroutine, so PlayMovieInt does not reach its own
        // StopVideo call afterwards.
        StopAllCoroutines();
        // playing is already false here, so StopStreamAndDispose does not call back into
        // StopVideo.
        StopStreamAndDispose();

        // restore music
        if (!string.IsNullOrEmpty(suspendedMusic))
        {
            AudioManager.PlayMusic(suspendedMusic, null);
            suspendedMusic = null;
        }
    }

    // Pause/Resume the movie texture.
    public void Pause()
    {
        if (playing && loaded && !paused)
        {
            paused = true;
            movieTexture.Pause();
        }
    }

    public void Resume()
    {
        if (playing && loaded && paused)
        {
            paused = false;
            movieTexture.Play();
        }
    }

    //
    // Private methods
    //
    void StopStreamAndDispose()
    {
        // StopVideo calls back into this method, but only after clearing playing, so the recursion
        // stops after one round.
        if (playing)
        {
            StopVideo();
        }

        UITexture ut = GetComponent<UITexture>();

        if (ut.material != null)
        {
            // Detaches the texture from the material before the texture is destroyed below.
            ut.material.mainTexture = null;
        }

        if (movieTexture != null)
        {
            Destroy(movieTexture);
        }
        movieTexture = null;

        if (stream != null)
        {
            stream.Dispose();
        }
        stream = null;
        // With loaded reset, PlayMovie needs a fresh LoadMovie after any dispose.
        loaded = false;
        paused = false;

    }

    //called when the component is disabled
    void OnDisable()
    {
        StopStreamAndDispose();
    }

    void OnDestroy()
    {
        // Also releases the material copy made by PlayMovieInt.
        StopStreamAndDispose();

        if (mMat != null)
        {
            Destroy(mMat);
        }
    }
}
