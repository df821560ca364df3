/*
 * Builds a two-level foldout list of knowledge base headers and sub-entries from serialized data,
 * then shows the selected sub-entry's title, keybinding-aware body text and a preview image for
 * its movie. GenerateFoldouts spawns the UI and stores each sub-entry's toggle in its data object;
 * the toggle handlers later map a clicked toggle back to that data and pass it to SelectSubEntry.
 * SelectSubEntry records selectedSubEntry, which the play button and the movie-stopped handler
 * read later. InternalStart subscribes to the streamer's start and stop events, generates the
 * foldouts and only then selects the first item; InternalOnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/** 
 * Displays an interactive knowledge base and a movie to play if available
 * for the selected knowledge base sub-entry.
 */
public class UIKnowledgeBasePopup : TUUIBaseScene
{
    #region structures
    [Serializable]
    private class KnowledgeBaseEntry
    {
        public TextID titleTextID;
        /// <summary>
        /// Defaults to an empty array, but the first entry and any header that can be opened need
        /// at least one sub-entry, because SelectFirstItem and HeaderPressed read subEntries[0].
        /// </summary>
        public KnowledgeBaseSubEntry[] subEntries = new KnowledgeBaseSubEntry[0];
        public bool showDisclaimer = false;
    }

    [Serializable]
    private class KnowledgeBaseSubEntry
    {
        public TextID titleTextID;
        public InputToAction.BindingKeySlot[] keyIndexes;
        public InputToAction.ActionIndex[] actionIndexes;
        /// <summary>
        /// Filled at runtime by GenerateFoldouts and used as the identity that links a clicked
        /// toggle back to this data.
        /// </summary>
        [HideInInspector] public UIToggle toggle;
        public TextID bodyTextID;
        /// <summary>
        /// A relative name turned into a full address by TUUIStreamMovie.BuildMovieUrl; its preview
        /// image is found by swapping ".ogg" for ".jpg".
        /// </summary>
        public string movieURL = string.Empty;   
    }
    #endregion

    #region member variables
    [SerializeField] private string baseMovieURL;
    [SerializeField] private KnowledgeBaseEntry[] m_knowledgeEntries;
    [SerializeField] private UITable m_foldoutTable;
    [SerializeField] private GameObject m_entryPrefab;
    [SerializeField] private GameObject m_subEntryPrefab;
    [SerializeField] private TUUIStreamMovie m_movieStreamer;
    private UITexture m_textureForMovie;
    [SerializeField] private Texture2D videoBGTexture;
    [SerializeField] private UIScrollView m_scrollView;

    /// <summary>
    /// Null until the first SelectSubEntry call, which SelectFirstItem triggers at start.
    /// </summary>
    private KnowledgeBaseSubEntry selectedSubEntry;
    #endregion
    
    #region protected functions
    protected override void InternalStart()
    {
        SetProperty("ShowPlayButton", true);

        m_textureForMovie = m_movieStreamer.GetComponent<UITexture>();
        m_movieStreamer.onStartedPlaying += OnMovieStartedPlaying;
        m_movieStreamer.onStoppedPlaying += OnMovieStoppedPlaying;

        // Must run before SelectFirstItem, which reads the toggle that this call stores on each
        // sub-entry.
        GenerateFoldouts();

        SelectFirstItem();

        // The first header opens at start, so its disclaimer flag sets the initial state.
        SetProperty("ShowDisclaimer", m_knowledgeEntries[0].showDisclaimer);
    }

    protected override void InternalOnDestroy()
    {
        m_movieStreamer.onStartedPlaying -= OnMovieStartedPlaying;
        m_movieStreamer.onStoppedPlaying -= OnMovieStoppedPlaying;
    }

    private void OnMovieStartedPlaying()
    {
        // Removes the still preview image once playback begins.
        m_textureForMovie.mainTexture = null;

		DetectAwayFromKeyboard detectKeyboardListener = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
		// Away-from-keyboard detection is paused while a movie plays and turned back on in
		// OnMovieStoppedPlaying.
		detectKeyboardListener.SetStopDetecting(true);
    }

    private void OnMovieStoppedPlaying()
    {
        // Coroutines cannot start on an inactive object, so the preview image is reloaded only
        // while the popup is shown.
        if(gameObject.activeInHierarchy)
            StartCoroutine(InitTexture(GetTextureNameFromMovieName(selectedSubEntry.movieURL)));

        SetProperty("ShowPlayButton", true);
        
		DetectAwayFromKeyboard detectKeyboardListener = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();
		detectKeyboardListener.SetStopDetecting(false);
    }
    #endregion

    #region private functions
    private void GenerateFoldouts()
    {
        // Loop over all foldouts.
        for (int i = 0; i < m_knowledgeEntries.Length; i++)
        {
            // For every foldout setup this knowledgebase header entry.
            KnowledgeBaseEntry f_knowledgeBaseEntry = m_knowledgeEntries[i];

            // Setup the header entry.
            GameObject headerEntry = m_foldoutTable.gameObject.AddChild(m_entryPrefab);
            // HeaderPressed recovers the foldout index from the first run of digits in this name,
            // e.g. prefab "Entry" with i = 3 gives "Entry3" and index 3. For that to work, the
            // header's toggle must be a direct child of this object.
            headerEntry.name = m_entryPrefab.name + i;
            EventDelegate.Add(headerEntry.GetComponentInChildren<UIToggle>().onChange, new EventDelegate.Callback(HeaderPressed));
            // This foldout toggle must be the one that starts active
            Transform subEntriesTable = headerEntry.transform.Find("SubEntriesTween/Table");
            if (i == 0)
            {
                UIToggle headerToggle = headerEntry.GetComponentInChildren<UIToggle>();
                headerToggle.startsActive = true;
                headerToggle.value = true;
            }
            
            // Setup all sub-entries for this header.
            for (int j = 0; j < f_knowledgeBaseEntry.subEntries.Length; j++)
            {
                KnowledgeBaseSubEntry f_subEntryData = f_knowledgeBaseEntry.subEntries[j];
                GameObject subEntryObj = subEntriesTable.gameObject.AddChild(m_subEntryPrefab);
                UIToggle subEntryToggle = subEntryObj.GetComponent<UIToggle>();
                EventDelegate.Add(subEntryToggle.onChange, new EventDelegate.Callback(OnSubEntryClicked));
                f_subEntryData.toggle = subEntryToggle;
                // The property key below uses the same j-then-i suffix as this name, e.g.
                // sub-entry 1 under header 2 gives "SubEntryHeader12.Title".
                subEntryObj.name = m_subEntryPrefab.name + j + i;
                SetProperty("SubEntryHeader" + j + i + ".Title", TextManager.Text(f_subEntryData.titleTextID));
            }

            // The header title is bound by its foldout index, e.g. "FoldoutHeader0.Title".
            SetProperty("FoldoutHeader" + i + ".Title", TextManager.Text(f_knowledgeBaseEntry.titleTextID));
        }

        // Reposition the table now that every item has been spawned.
        m_foldoutTable.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Called to play the movie of the selected knowledge base sub-entry.
    /// </summary>
    public void MoviePlayButtonPressed()
    {
        // The play button stays hidden until OnMovieStoppedPlaying shows it again.
        m_movieStreamer.LoadMovie(TUUIStreamMovie.BuildMovieUrl(selectedSubEntry.movieURL), true);
        SetProperty("ShowPlayButton", false);
    }

    private void SelectFirstItem()
    {
        // Select and open the first entry of the first foldout.
        KnowledgeBaseSubEntry firstEntry = m_knowledgeEntries[0].subEntries[0];
        // Marks the first sub-entry of the first foldout as active.
        firstEntry.toggle.startsActive = true;
        firstEntry.toggle.value = true;
    }

    private void OnSubEntryClicked()
    {
        // Tints the movie texture black until InitTexture finishes and sets it back to white. This
        // runs before the value check, so it also happens when a toggle is turned off.
        m_textureForMovie.color = new Color(0,0,0);

        // Don't act on untoggled.
        UIToggle toggle = UIToggle.current;
        // Toggles also raise onChange when they are switched off; only the one switched on should
        // change the selection.
        if (!toggle.value)
            return;

        // Find that selected entry in our structured DS!
        KnowledgeBaseSubEntry newSelectedEntry = null;
        // For every foldout...
        for (int i = 0; i < m_knowledgeEntries.Length; i++)
        {
            KnowledgeBaseEntry tempEntry = m_knowledgeEntries[i];
            // For every subentry...
            for(int j = 0; j < tempEntry.subEntries.Length; j++)
            {
                // Searches by toggle reference and leaves both loops at the first match.
                if (tempEntry.subEntries[j].toggle == toggle)
                {
                    newSelectedEntry = tempEntry.subEntries[j];
                    break;
                }
            }

            if (newSelectedEntry != null)
                break;
        }

        if (newSelectedEntry != null)
            SelectSubEntry(newSelectedEntry);
    }

    private void SelectSubEntry(KnowledgeBaseSubEntry item)
    {
        // Cancels any pending InitTexture download, so an earlier, slower download cannot replace
        // the new entry's preview.
        StopAllCoroutines();

        // Show the play button.
        SetProperty("ShowPlayButton", true);

        // Stop feedback coming from the server.
        m_movieStreamer.StopVideo(false);
        // Clears the previous entry's preview while the new one downloads.
        m_textureForMovie.mainTexture = null;

        // Set title text.
        string _title = TextManager.Text(item.titleTextID);
        SetProperty("SelectedTitleText", _title);

        // Set body text.
        string _bodyText = LocalizedString.GetKeybindingsDynamicText(item.bodyTextID, item.actionIndexes, item.keyIndexes);
        // The body text has the entry's action and key bindings filled in by LocalizedString.
        SetProperty("SelectedSubEntryBody", _bodyText);

        // This is what MoviePlayButtonPressed and OnMovieStoppedPlaying read later.
        selectedSubEntry = item;

        if(gameObject.activeInHierarchy)
            StartCoroutine(InitTexture(GetTextureNameFromMovieName(item.movieURL)));

        m_scrollView.UpdateScrollbars(true);
        // Updates the scrollbars for the new body text and scrolls back to the top.
        m_scrollView.ResetPosition();
    }

    private string GetTextureNameFromMovieName(string _movieName)
    {
        // Replaces every occurrence, e.g. "respawn.ogg" becomes "respawn.jpg"; a name without
        // ".ogg" is returned unchanged.
        return _movieName.Replace(".ogg", ".jpg");
    }

    private IEnumerator InitTexture(string fileName)
    {
        // The image address is built the same way as the movie address.
        WWW download = new WWW(TUUIStreamMovie.BuildMovieUrl(fileName));

        // Checks the download once per frame, at the end of the frame.
        while (!download.isDone)
            yield return new WaitForEndOfFrame();

        if (String.IsNullOrEmpty(download.error))
            m_textureForMovie.mainTexture = download.texture;
        else
            Debug.LogError("The following error occured when downloading the texture for a movie: " + download.error);

        // Sets the tint back to white whether or not the download succeeded.
        m_textureForMovie.color = new Color(1, 1, 1);
    }
    #endregion 
    
    #region public functions
    /// <summary>
    /// Called when the player presses the close button to close the dialog.
    /// </summary>
    public void OnCloseClicked()
    { 
        // Closing goes through the root's event dispatch rather than disabling the object
        // directly.
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gameObject, false));
    }

    /// <summary>
    /// Called when the player clicks the foldout header of all the knowledge base areas
    /// like 'Respawn' or 'Combat'.
    /// </summary>
    public void HeaderPressed()
    {
        UIToggle toggle = UIToggle.current;
        // Ignores a header that is being closed.
        if (toggle == null || !toggle.value)
            return;

        // Reads the foldout index back from the digits in the header object's name set in
        // GenerateFoldouts.
        int parentFoldoutIndex = Convert.ToInt32(Regex.Match(toggle.transform.parent.name, @"\d+").Value);
        // Reopening a header keeps whichever of its sub-entries is already toggled on.
        KnowledgeBaseSubEntry firstSubEntry = m_knowledgeEntries[parentFoldoutIndex].subEntries.Where(subEntry => subEntry.toggle.value == true).FirstOrDefault();
        SetProperty("ShowDisclaimer", m_knowledgeEntries[parentFoldoutIndex].showDisclaimer);

        // If this entry doesn't have an open child select the first child.
        if (firstSubEntry == null)
        {
            // Falls back to the first sub-entry, so this foldout needs at least one.
            firstSubEntry = m_knowledgeEntries[parentFoldoutIndex].subEntries[0];
            firstSubEntry.toggle.value = true; // Toggle the first child to open.
            firstSubEntry.toggle.startsActive = true;
        }

        if (firstSubEntry != null)
            SelectSubEntry(firstSubEntry);
    }

    /// <summary>
    /// Called when the pause/resume button is clicked.
    /// </summary>
    public void VideoToggleClicked()
    {
        UIToggle toggle = UIToggle.current;
        if (toggle)
        {
            // The toggle being on means paused and off means playing.
            if (toggle.value)
            {
                m_movieStreamer.Pause();
            }
            else
            {
                m_movieStreamer.Resume();
            }
        }
    }
    #endregion
}
