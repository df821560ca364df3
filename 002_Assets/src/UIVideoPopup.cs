/*
 * Popup scene that streams a video, shows its load progress and switches its play button and
 * texture from the streamer's start and stop callbacks. InternalStart wires the callbacks, starts
 * loading and pauses away-from-keyboard detection. Stopping the video, the stop callback or this
 * popup's own close event turns detection back on. Opening the knowledge base popup stops
 * playback, and the continue button closes the popup and calls the garage's DeployTheBot.
 */
using UnityEngine;

public class UIVideoPopup : TUUIBaseScene
{
	[SerializeField]
	private TUUIStreamMovie m_movieStreamer = null;
	private UITexture movieTexture = null;

	/// <summary>
	/// Stays -1 until InternalUpdate copies Garage.SelectedBot.Index from the data store.
	/// </summary>
	private int m_nBotIndex = -1;

	private void Awake()
	{
		m_cleanCategory = false;
		// OnOpen is subscribed here and OnClose only in InternalStart; InternalOnDestroy removes
		// both.
		EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnOpen>(this, this.TUUIEventHandler_TUUIEvent_OnOpen);
	}
	
	protected override void InternalStart()
	{
		movieTexture = m_movieStreamer.gameObject.GetComponent<UITexture>();
		UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Details);
		HangarLogicHandler.SetStatWidgetTooltipData();
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
		m_movieStreamer.onStartedPlaying += VideoStartedPlaying;
		m_movieStreamer.onStoppedPlaying += VideoStoppedPlaying;

        this.SetProperty<bool>("PopupActive", false);
        this.SetProperty<bool>("ShowPlayButton", false);
		// StartVideo raises MovieLoading; VideoStartedPlaying lowers it and raises MoviePlaying.
		StartVideo();

        DetectAwayFromKeyboard detector = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
        detector.SetStopDetecting(true);
	}

	protected override void InternalOnDestroy()
	{
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnOpen>(this.TUUIEventHandler_TUUIEvent_OnOpen);
		m_movieStreamer.onStartedPlaying -= VideoStartedPlaying;
		m_movieStreamer.onStoppedPlaying -= VideoStoppedPlaying;
	}

    private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIScene.TUUIEvent_OnOpen evt)
    {
        // make a list of the screens which are ok to come forward over the movie
        if(evt.gameObject.name == "UIKnowledgeBasePopup")
        {
            // stop the video so the sound dies
            StopVideo();
        }
    }

    private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose evt)
    {
        // Other scenes' close events pass through without touching detection.
        if (evt.gameObject == this.gameObject)
        {
            DetectAwayFromKeyboard detector = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
            detector.SetStopDetecting(false);
        }
    }

    protected override void InternalUpdate()
	{
		if (TUUIRoot.instance == null)
		{
		}
		else
		{
			if (TUUIRoot.instance)
			{
				// Read every frame while a TUUIRoot instance exists.
				int newBotIndex = TUUIDataStore.instance.GetValue<int>("Garage.SelectedBot.Index");
				if (m_nBotIndex != newBotIndex)
				{
					m_nBotIndex = newBotIndex;
				}
			}
		}
	}

	private void DeployTheBot()
	{
		// StopVideo runs first, restoring away-from-keyboard detection before the scene closes.
		StopVideo();
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);

		// Found by GameObject name; if it or its UIGarage component is missing, nothing is
		// deployed.
		GameObject uiGarage = GameObject.Find("UIGarage");
		if (uiGarage != null)
		{
			UIGarage garage = uiGarage.GetComponent<UIGarage>();
			if (garage != null)
			{
				garage.DeployTheBot();
			}
		}
	}

	void VideoStartedPlaying()
	{
        this.SetProperty<bool>("MovieLoading", false);
        this.SetProperty<bool>("MoviePlaying", true);
        this.SetProperty<bool>("ShowPlayButton", false);
		// The texture is visible and clickable only while playing; VideoStoppedPlaying hides it
		// and disables the collider.
		movieTexture.alpha = 1;
		movieTexture.collider.enabled = true;
	}

	void VideoStoppedPlaying()
	{
        this.SetProperty<bool>("MovieLoading", false);
        this.SetProperty<bool>("MoviePlaying", false);
        this.SetProperty<bool>("ShowPlayButton", true);
		movieTexture.alpha = 0;
		movieTexture.collider.enabled = false;

        DetectAwayFromKeyboard detector = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
        detector.SetStopDetecting(false);
	}
	
	public void StartVideo()
	{
        this.SetProperty<bool>("ShowPlayButton", false);

        string videoName = this.GetProperty<string>("VideoName");

		m_movieStreamer.onProgressChanged += MovieProgressChanged;
		string urlPart = TUUIStreamMovie.BuildMovieUrl(videoName);
		// Case-sensitive check: a url ending in "x" becomes "x.ogg", while one already ending in
		// ".ogg" is kept.
		if (!urlPart.EndsWith(".ogg"))
		{
			urlPart += ".ogg";
		}

        this.SetProperty<bool>("MovieLoading", true);
		m_movieStreamer.LoadMovie(urlPart, true);
	}

	private void MovieProgressChanged(float progress)
	{
        // Scales by 100 and rounds to nearest, with halves going to even: 0.456 gives 45.6, stored
        // as "46%", and 0.125 gives 12.5, stored as "12%".
        int movieProgress = Mathf.RoundToInt(progress * 100);

        TUUIDataStore.instance.SetValue<string>("Movie.Progress", movieProgress.ToString() + "%");
    }

	public void StopVideo()
	{
		m_movieStreamer.onProgressChanged -= MovieProgressChanged;
		m_movieStreamer.StopVideo(false);

        DetectAwayFromKeyboard detector = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
        detector.SetStopDetecting(false);
	}

	void Close()
	{
		StopVideo();
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
	}
	
	public void CloseButtonClicked()
	{
		Close();
	}
	
	public void ContinueToGameButtonClicked()
	{
		DeployTheBot();
	}
	
	public void PlayButtonClicked()
	{
		// Loads the stream again through StartVideo; pausing and resuming go through
		// VideoToggleClicked instead.
		StartVideo();
	}
	
	
	public void VideoToggleClicked()
	{
		UIToggle currentToggle = UIToggle.current;
		// Without a current toggle nothing happens; a true value pauses and false resumes.
		if (currentToggle)
		{
			if (currentToggle.value)
			{
				m_movieStreamer.Pause();
			}
			else
			{
				m_movieStreamer.Resume();
			}
		}
	}
}
