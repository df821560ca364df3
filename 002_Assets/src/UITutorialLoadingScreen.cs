using UnityEngine;
using System.Collections;
using System.Linq;

public class UITutorialLoadingScreen : MonoBehaviour
{
	private const float PAGE_CHANGE_DELAY = 5.0f;
	private const float PAGE_FADE_DURATION = 0.5f;
	
	private const string MOVIE_URL_AB = "ABintro_fullres.ogg";
	private const string MOVIE_URL_DC = "DECintro_fullres.ogg";
	
	private const float FADE_DURATION = 3.0f;
	
	public enum ReadyBehavior
	{
		ShowButton,
		CloseAutomatically
	}
	
	public GameObject[] m_pages;
	public GameObject m_background;
	public ReadyBehavior m_onReady;
	public Transform m_loadingContent;
	public Transform m_loadedContent;
	public Transform m_movieContent;
	public TweenAlpha m_preMovieElementsTweener;
	
	public TUUIStreamMovie m_movie;
	
	private bool m_allowContinue;
	private int m_currentPageId;
	
	private bool m_movieLoaded;
	private bool m_movieFailed;
	
	private Camera m_mainCamera;
	
	private IEnumerator m_audioMixerCoroutine;
	
	public static UITutorialLoadingScreen Instance
	{
		get;
		private set;
	}
		
	public bool IsActive
	{
		get;
		private set;
	}
	
	private IEnumerator Start()
	{
		// The movie depends on the faction, so setup waits until the client has a faction.
		// Instance stays null until then.
		while(IGameUI.GetFactionClient() == Faction.UNKNOWN)
		{
			yield return null;
		}
		
		string movieURL = IGameUI.GetFactionClient() == Faction.DECEPTICON ? MOVIE_URL_DC : MOVIE_URL_AB;
		
		if (m_movie)
		{
			// Register for movie-loaded event, so we can display the button once its ready
			m_movie.LoadMovie(TUUIStreamMovie.BuildMovieUrl(movieURL), false);
			m_movie.onLoaded += OnMovieLoaded;
			
			// Disable texture display
			m_movie.GetComponent<UITexture>().enabled = false;
		}
		
		Instance = this;
		
		if (m_pages.Length > 1)
		{
			// Pages change only when there is more than one. NextPage wraps from the last page
			// back to 0.
			InvokeRepeating("NextPage", PAGE_CHANGE_DELAY, PAGE_CHANGE_DELAY);
		}
		
		// Prevent other AFK screen from appearing over this one (shouldn't be possible, but safest)
		InputManager inputManager = RegistrySingleton<InputManager>.instance;
		inputManager.GetDetectAwayFromKeyboard().SetStopDetecting(true);
	}
	
	private int NextPageId()
	{
		// Example with 3 pages: 0→1, 1→2, 2→0.
		return m_currentPageId < (m_pages.Length - 1) ? m_currentPageId + 1 : 0;
	}
	
	private void NextPage()
	{
		// Find the next page and current page
		int newPageId = NextPageId();
		
		// Fade current page
		if (m_currentPageId >= 0)
		{
			GameObject currentPage = m_pages[m_currentPageId];
			UIWidget[] widgets = currentPage.GetComponentsInChildren<UIWidget>();
			foreach(UIWidget widget in widgets)
			{
				// Each widget is set to full alpha before the fade out, so the tween always starts
				// at 1, whatever state it was in before.
				widget.alpha = 1.0f;
				TweenAlpha.Begin(widget.gameObject, PAGE_FADE_DURATION, 0.0f);
			}
		}
		
		// Fade in new page
		GameObject newPage = m_pages[newPageId];
		newPage.SetActive(true);
		
		UIWidget[] newWidgets = newPage.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in newWidgets)
		{
			widget.alpha = 0.0f;
			TweenAlpha.Begin(widget.gameObject, PAGE_FADE_DURATION, 1.0f);
		}
		
		m_currentPageId = newPageId;
	}
	
	void Update()
	{
		// Skip video
		if(Input.GetKey(KeyCode.Space))
		{
			// Space skips only while the movie flag is set. GetKey fires on every frame the key is
			// held, and SkipVideo clears the flag on the first one.
			if(TUUIDataStore.instance.GetValue<bool>("TutorialLoadingScreen.MoviePlaying") == true)
			{
				SkipVideo();
			}
		}
	}
	
	void OnEnable()
	{
		IsActive = true;

		DisallowContinue();
		
		// Re-enabling the screen restarts the mixer coroutine instead of running two at once.
		if (m_audioMixerCoroutine != null)
		{
			StopCoroutine(m_audioMixerCoroutine);
		}
		m_audioMixerCoroutine = Coroutine_SetAudioMixer("Mixer_Loading");
		StartCoroutine(m_audioMixerCoroutine);
	}
	
	void OnDisable()
	{
		IsActive = false;
		
		// Disabling stops the mixer coroutine, which is why m_audioMixerCoroutine can stay
		// non-null after a disable.
		StopAllCoroutines();
	}
	
	public void TutorialReady()
	{
		// Movie might still be loading, wait for it to finish then call OnReady
		if (m_movie)
		{
			StartCoroutine(Coroutine_WaitForMovie());
		}
		else
		{
			OnReady();	
		}
	}
	
	private IEnumerator Coroutine_WaitForMovie()
	{
		// A failed load also ends the wait, so OnReady is still reached without a movie.
		while (!m_movieLoaded && !m_movieFailed)
		{
			yield return null;
		}
		OnReady();
		
		yield break;
	}
	
	private void OnReady()
	{
		// Stop helper scripts running
		StopAllCoroutines();
		
		switch (m_onReady)
		{
			case ReadyBehavior.CloseAutomatically:
				CloseUI();
				break;
			case ReadyBehavior.ShowButton:
				AllowContinue();
				break;
		}
	}
	
	private void AllowContinue()
	{
		// Stop script that shows helpful description texts
		m_loadingContent.gameObject.SetActive(false);
		m_loadedContent.gameObject.SetActive(true);
		
		// Stop the "remind me" script
		StopAllCoroutines();
		
		// Notify player they can skip video
		m_allowContinue = true;
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.AllowContinue", true);
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.ContinueButtonText", TextManager.Text(TextID.TutorialLoadingScreenBegin));
		
		if (m_onReady == ReadyBehavior.ShowButton)
		{
			InputManager.UnlockCursor(this);
		}
		
		// Hide the catchphrase text on each page.
		foreach(GameObject page in m_pages)
		{
			UILabel catchpraseText = GameObjectExtensions.GetComponentInChildren<UILabel>(page, true);
			
			if(catchpraseText != null)
			{
				catchpraseText.enabled = false;
			}
		}
	}
	
	private void DisallowContinue()
	{
		m_allowContinue = false;
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.AllowContinue", false);
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.ContinueButtonText", TextManager.Text(TextID.TutorialLoadingScreenLoading));
	}
	
	public void OnContinue()
	{
		if (!m_allowContinue)
		{
			Logging.Logger.Error(GameLog.TUTORIAL, "Continue clicked when it shouldn't be allowed");
			return;
		}
		
		// Start pre-movie fade
		m_preMovieElementsTweener.AddOnFinished(OnLoadedContentTweenComplete);
		m_preMovieElementsTweener.PlayForward();
	}
	
	private void OnLoadedContentTweenComplete()
	{
		// Swap loaded content for movie container
		m_loadedContent.gameObject.SetActive(false);
		m_movieContent.gameObject.SetActive(true);
		
		StartVideo();
		
		// Don't allow continue button to be clicked while video is up
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.AllowContinue", false);
	}
	

	private void CloseUI()
	{
		// Start closing the whole UI
		
		// Enable background camera, UIRoot, LevelManager, etc.
		if (m_mainCamera && !m_mainCamera.enabled)
		{
			m_mainCamera.enabled = true;
		}
		
		// Deactive all elements (other than texture, which is needed for black background)
		if (m_loadedContent)
		{
			m_loadedContent.gameObject.SetActive(false);
		}
		if (m_loadingContent)
		{
			m_loadingContent.gameObject.SetActive(false);
		}
		if (m_movieContent)
		{
			m_movieContent.gameObject.SetActive(false);
		}
		
		
		StopAllCoroutines();
		CancelInvoke("NextPage");
		
		// Don't need movie's events anymore
		if (m_movie)
		{
			m_movie.onLoaded -= OnMovieLoaded;
		}
		
		// Don't need to block AFK screen while game is running
		InputManager inputManager = RegistrySingleton<InputManager>.instance;
		inputManager.GetDetectAwayFromKeyboard().SetStopDetecting(false);
		
		InputManager.LockCursor(this);
		
		// All screens need to be deactivated before we start fade, otherwise only the active page will appear
		foreach(GameObject page in m_pages)
		{
			page.SetActive(false);
		}
		
		StartCoroutine(Coroutine_CloseUI());
	}
	
	private IEnumerator Coroutine_CloseUI()
	{
		// The short waits give the camera time to turn on before the background fade starts.
		yield return new WaitForSeconds(0.1f);
			
		// Need to reset audio, as movie changes mixer to mute all during playback
		SetAudioMixer("Mixer_Ingame");
		
		// Now its time for TutorialSequence to start the next steps
		TutorialSequence.instance.LoadingScreenComplete();
		
		// Wait for camera to become active, so we won't see a flash of nothing when the UI disappears
		yield return new WaitForSeconds(0.2f);
						

		// We've disabled the cam so we won't see the UI change when loading, now tweening background to black (otherwise
		// the quick flash from the old to new background layer can be very distracting
		TUUIDataStore.instance.RemoveListener<bool>("Movie.Finished",OnMovieStateChanged);
		
		// Find our background image 
		UIWidget background = GameObjectExtensions.GetComponentInParents<UIWidget>(m_background, true);
		
		// When image was instantiated, it enable itself - now have to turn it back on
		m_background.SetActive(true);
		background.alpha = 1.0f;
		
		// With FADE_DURATION 3, alpha drops by about 0.33 per second, so the fade takes about 3 s
		// whatever the frame rate.
		while (background.alpha > 0)
		{
			background.alpha -= (1.0f / FADE_DURATION) * Time.deltaTime;  // Should take 3 seconds to fade out
			yield return null;
		}
		
		// Finally, destroy entire UI
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseLayer(TUUILayer.Loading, false), true);
	}
	
	public void StartVideo()
	{
		// Without a movie there is nothing to play, so close straight away
		if (!m_movie)
		{
			CloseUI();
			return;
		}
		
		m_mainCamera = Camera.main;
		// The camera is kept so CloseUI can re-enable it. Camera.main must exist at this point.
		m_mainCamera.enabled = false;
		
		SetAudioMixer("Mixer_MuteAll");
			
        CancelInvoke("NextPage");
		
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.MoviePlaying", true);
		m_movie.PlayMovie();		
		// The listener is removed in Coroutine_CloseUI.
		TUUIDataStore.instance.AddListener<bool>("Movie.Finished", OnMovieStateChanged);
	}

	private void OnMovieStateChanged(bool p_previous, bool p_value)
	{
		if(p_value)
		{
			OnMovieComplete();
		}
	}
	
	private void OnMovieComplete()
	{
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.MoviePlaying", false);
		
		m_movie.gameObject.SetActive(false); // Restores the background
		CloseUI();
	}
	
	public void SkipVideo()
	{	
		// The movie is stopped manually here, so reset the playing flag ourselves
		TUUIDataStore.instance.SetValue("TutorialLoadingScreen.MoviePlaying", false);
		
		// Stop script that shows helpful description texts
		StopAllCoroutines();
		
		// Closing runs right away. It does not wait for the Movie.Finished event.
		m_movie.StopVideo(true);
		
		CloseUI();
	}

	private void OnMovieLoaded(bool success)
	{
		if (success)
		{
			m_movieLoaded = true;
		}
		else
		{
			m_movieFailed = true;
		}
	}
	
	private IEnumerator Coroutine_SetAudioMixer(string mixer)
	{
		// Waiting to the end of the frame lets a disable in the same frame cancel the mixer
		// switch. The check below catches that case.
		yield return new WaitForEndOfFrame();
		
		if (enabled && gameObject.activeInHierarchy)
		{
			if (RegistrySingleton<AudioManager>.instance)
			{
				AudioManager.PlayMusic("Music_Loading", null);
			}
			SetAudioMixer(mixer);
		}
		
		m_audioMixerCoroutine = null;
	}
	
	private void SetAudioMixer(string mixer)
	{
		if (RegistrySingleton<AudioManager>.instance)
		{
			Fabric.SwitchPresetData switchPresetData = new Fabric.SwitchPresetData ();
			switchPresetData._targetPreset = mixer;
			AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, switchPresetData);
		}
	}
	
	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
