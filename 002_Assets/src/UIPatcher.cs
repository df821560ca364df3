/*
 * Drives the patcher screen as a state machine over EState. OnEnable starts a check through the
 * Patcher component; the Patcher callbacks write progress, error and patch info into fields and
 * choose the next state once progress reaches 1.0f. Update then redraws labels and popups from the
 * current state. The PLAY and popup button handlers read the same state to decide what to do. A
 * patch can only be applied after a check ends in APPLY_PATCH, and PLAY in the other non-busy
 * states tears down the screen and loads the client bundle.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Patcher))]
public class UIPatcher : MonoBehaviour
{
    const string m_ProxyWarningHead = "PROXY WARNING";
    const string m_ProxyWarningBody = "You have a http(s)_proxy environment variable set, this may affect your ability to play Transformers Universe.";
    /// <summary>
    /// Used instead of m_ProxyWarningBody when -removeproxy was passed; the popup's positive button
    /// then reads YES.
    /// </summary>
    const string m_ProxyWarningRemoveBody = "You have a http(s)_proxy environment variable set, this may affect your ability to play Transformers Universe.\n\nRemove environment variables and quit ?";

    const string m_GenericErrorHead = "ERROR!";
    const string m_UnknownErrorBody = "Unknown Error";
    const string m_UpdateErrorBody = "There was an error checking for updates\n\n";
    const string m_PatchErrorBody = "There was an error downloading the patch\n\n";
    const string m_OutOfDateClient = "Client is too far out of date, please re-download from www.game-site.example";

    const string m_UnexpectedErrorTitle = "UNEXPECTED ERROR!";
    const string m_UnexpectedErrorDetails = "Encountered an unexpected error";

    const string m_YesString = "YES";
    const string m_NoString = "NO";
    const string m_OkString = "OK";
    const string m_SkipString = "Skip";
    const string m_QuitString = "QUIT";
    const string m_RetryString = "RETRY";
    const string m_IgnoreString = "IGNORE";
    const string m_PlayString = "PLAY";
    const string m_PatchString = "PATCH";

    const string m_CheckingForUpdates = "Checking for updates, please wait...";
    /// <summary>
    /// {0} and {1} take PatchInfo.OldVersion and NewVersion in BuildPatchInfoMessage.
    /// </summary>
    const string m_PatchInfoMessage = "Patch Available... ( Current Version: {0} |  New Version: {1} )";
    const string m_ApplyingPatchMessage = "Applying Patch, please wait...";
    const string m_PatchComplete = "Patching Complete, press PLAY to start";
    const string m_PressPlay = "Version up to date. Press PLAY to start";

    const string m_DownloadTitle = "Total Download:";
    const string m_UpdateComplete = "Update Complete";
    /// <summary>
    /// {0} is the readable amount downloaded so far and {1} the readable total patch size, both
    /// built in BuildDownloadMessage.
    /// </summary>
    const string m_DownloadAmountMessage = "{0} / {1}";

    const string m_PatchNotes = "View full patch notes";
    const string m_DefaultPatchNoteAddress = "https://www.game-site.example/en/news/category/patch-notes";
    const string m_DefaultClientDownloadAddress = "www.game-site.example";

    const string m_PrivacyPolicyAddress = "http://www.publisher-site.example/g=transformers/privacy/privacy.ws";
    const string m_TermsConditionsAddress = "http://www.publisher-site.example/g=transformers/terms/terms.ws";

    public UILabel ProgressBarPercentageLabel;
    public UISlider ProgressBarSlider;

    public UILabel ProgressDownloadTitleLabel;
    public UILabel ProgressDownloadDetailLabel;

    public UILabel StatusTitleLabel;
    public UILabel StatusDetailsLabel;
    public UILabel PatchNotesLabel;

    public UILabel PlayButtonLabel;
    public UILabel LauncherInfoLabel;

    public UILabel InteractionPopupHeadLabel;
    public UILabel InteractionPopupBodyLabel;
    public UILabel InteractionPopupNegativeButtonLabel;
    public UILabel InteractionPopupPositiveButtonLabel;

    public GameObject InteractionPopup;
    public GameObject ProgressBar;
    public GameObject PatchNote;

    public UIButton PlayButton;

    Patcher m_Patcher;
    /// <summary>
    /// Builds bundle URLs from the CDN address and signing passphrase; its GetUrl is handed to the
    /// Patcher for the check.
    /// </summary>
    UrlProvider m_BundleUrlBuilder;

    /// <summary>
    /// State that the handlers act on. m_LastState keeps the state left at the last result
    /// transition, which picks the DONE wording. m_LastUpdateState is the state HandleGUIEStates
    /// last drew, so each change is drawn once.
    /// </summary>
    EState m_CurrentState;
    EState m_LastUpdateState;
    EState m_LastState;

    string m_ErrorMessageRaw;
    /// <summary>
    /// Falls back to the unknown error text when the patcher reported no usable message, so error
    /// popups never show an empty reason.
    /// </summary>
    string m_ErrorMessage { get { return !StringExtensions.IsNullOrWhiteSpace(m_ErrorMessageRaw) ? m_ErrorMessageRaw : m_UnknownErrorBody; } }
    /// <summary>
    /// Compared with exactly 1.0f to detect the end of a check or patch run.
    /// </summary>
    float m_Progress;
    /// <summary>
    /// Read from the command line on each proxy warning; it swaps the meaning of the two popup
    /// buttons.
    /// </summary>
    bool m_HasRemovedProxyArg;
    /// <summary>
    /// Null until a check returns patch information; DoPatch and the patch-note button read it.
    /// </summary>
    PatchInfo m_PatchInfo;

    /// <summary>
    /// Clears the status and download labels and disables PLAY before the first check. A missing
    /// Patcher is only logged here; CheckForPatch turns it into CHECK_ERROR.
    /// </summary>
    void OnEnable()
    {
        m_Patcher = GetComponent<Patcher>();
        if(!m_Patcher) { Debug.LogError("UIPatcher Did not find Patcher Component!"); }

        SetDownloadLabels(0.0f, string.Empty, string.Empty);
        SetStatusLabels(string.Empty, string.Empty, false);

        PlayButtonLabel.text = m_PlayString;
        PlayButton.isEnabled = false;

        // Built before CheckForPatch because the check passes its GetUrl to the Patcher.
        m_BundleUrlBuilder = ClientLoader.GetBundleUrlBuilder(ClientLoader.Instance.GetGameCdnAddress(), ClientLoader.Instance.GetGameCdnUrlSigningPassPhrase());

        CheckForPatch(false);

        // Unlocks the cursor so the launcher's buttons can be clicked.
        Screen.lockCursor = false;
    }

    /// <summary>
    /// Starts or restarts an update check. ignoreProxy is true on retries and after a proxy warning
    /// was answered, so a dismissed warning does not come back.
    /// </summary>
    public void CheckForPatch(bool ignoreProxy = false)
    {
        m_CurrentState = EState.CHECKING;
        m_LastState = m_CurrentState;
        // Clearing patch info, error and progress here means a retry starts from the same blank
        // state as the first check.
        m_PatchInfo = null;
        m_ErrorMessageRaw = null;
        m_Progress = 0.0f;

        // The check stops here and waits for the answer to the proxy popup; the Patcher is not
        // called until CheckForPatch(true) runs.
        if (!ignoreProxy && ProxyEnvironment.IsUnityProxySet())
        {
            m_HasRemovedProxyArg = CheckHasRemoveProxyArg();
            m_CurrentState = UIPatcher.EState.PROXY_WARNING;
            return;
        }

        // Without a Patcher the check ends straight in CHECK_ERROR, and since no message was set
        // the popup body ends in Unknown Error.
        if(!m_Patcher)
        {
            m_CurrentState = EState.CHECK_ERROR;
            return;
        }
        // The callback may run several times, and each call overwrites error, progress and patch
        // info. Only a call with progress exactly 1.0f picks the next state; earlier calls just
        // feed the CHECKING progress bar.
        m_Patcher.CheckForPatch(m_BundleUrlBuilder.GetUrl, ClientLoader.Instance.GetPatchingPlatform(), ClientLoader.Instance.GetBuildRevision(), (string error, float progress, PatchInfo patchInfo)=> {
            m_ErrorMessageRaw = error;
            m_Progress = progress;
            m_PatchInfo = patchInfo;

            if (m_Progress == 1.0f)
            {
                // m_CurrentState is still CHECKING here, so a resulting DONE shows the up-to-date
                // wording.
                m_LastState = m_CurrentState;

                if(m_PatchInfo != null)
                {
                    // Patch info without an action counts as nothing to do.
                    if (!m_PatchInfo.Action.HasValue)
                    {
                        m_CurrentState = EState.DONE;
                        return;
                    }

                    // Required waits in APPLY_PATCH for the user to press PATCH, Reinstall shows
                    // the out-of-date popup, and None or any other value goes straight to DONE.
                    switch (m_PatchInfo.Action.Value)
                    {
                        case UpdateRequirement.None: { m_CurrentState = EState.DONE; } break;
                        case UpdateRequirement.Required: { m_CurrentState = EState.APPLY_PATCH; } break;
                        case UpdateRequirement.Reinstall: { m_CurrentState = EState.REINSTALL; } break;
                        default: { m_CurrentState = EState.DONE; } break;
                    }
                    return;
                }

                // Full progress with no patch info: an error text is a failed check, none is "no update".
                m_CurrentState = StringExtensions.IsNullOrWhiteSpace(m_ErrorMessageRaw) ? EState.DONE : EState.CHECK_ERROR;
            }
        });
    }

    /// <summary>
    /// Only valid right after a check ended in APPLY_PATCH with patch info; any other call throws,
    /// and PlayButtonClicked calls it only in that state.
    /// </summary>
    void DoPatch()
    {
        if(m_CurrentState != EState.APPLY_PATCH || m_PatchInfo == null) { throw new InvalidOperationException(); }
        m_Progress = 0.0f;
        m_CurrentState = EState.APPLYING_PATCH;
        // As with the check, only a callback with progress exactly 1.0f ends the run; until then
        // the per-frame APPLYING_PATCH redraw shows the growing bar and size.
        m_Patcher.DoPatch(m_PatchInfo, (error, progress)=>
        {
            m_ErrorMessageRaw = error;
            m_Progress = progress;

            if (m_Progress == 1.0f)
            {
                // Records APPLYING_PATCH so that DONE shows the patch-complete wording and a full
                // bar.
                m_LastState = m_CurrentState;

                if (!StringExtensions.IsNullOrWhiteSpace(m_ErrorMessageRaw))
                {
                    m_CurrentState = EState.APPLY_ERROR;
                }
                else
                {
                    m_CurrentState = EState.DONE;
                }
            }
        });
    }

    /// <summary>
    /// Case-insensitive scan of the command-line arguments, so -RemoveProxy matches as well.
    /// </summary>
    bool CheckHasRemoveProxyArg()
    {
        string[] args = Environment.GetCommandLineArgs();

        foreach (string arg in args)
        {
            if (arg.ToLower() == "-removeproxy") { return true; }
        }

        return false;
    }

    string BuildPatchInfoMessage(PatchInfo patchInfo)
    {
        if (patchInfo == null) { return null; }
        // E.g. OldVersion 5 and NewVersion 6 fill the two slots of m_PatchInfoMessage; null patch
        // info gives a null status line.
        return string.Format(m_PatchInfoMessage, patchInfo.OldVersion, patchInfo.NewVersion);
    }

    string BuildDownloadMessage(PatchInfo patchInfo)
    {
        if (patchInfo == null) { return null; }
        if (!patchInfo.HasPatchSize()) { return null; }

        // The downloaded amount is estimated as total size times progress: a PatchSize of 1000 at
        // progress 0.25 gives 250, which ConvertToReadableSize then formats. Without a known size
        // the detail line stays null.
        double totalDownloaded = Convert.ToDouble(patchInfo.PatchSize) * m_Progress;
        return string.Format(m_DownloadAmountMessage, patchInfo.ConvertToReadableSize(totalDownloaded), patchInfo.ReadablePatchSize());
    }

    /// <summary>
    /// Each frame redraws from state; the Patcher callbacks only change fields.
    /// </summary>
    void Update()
    {
        HandleGUIEStates();
    }

    enum EState
    {
        /// <summary>
        /// UNEXPECTED is value 0, so it is also the initial m_LastUpdateState, and any other first
        /// state counts as a change.
        /// </summary>
        UNEXPECTED = 0,
        PROXY_WARNING,
        CHECKING,
        CHECK_ERROR,
        APPLY_PATCH,
        APPLYING_PATCH,
        APPLY_ERROR,
        REINSTALL,
        DONE
    }

    void HandleGUIEStates()
    {
        // Draws on each state change, and redraws every frame in CHECKING, APPLY_PATCH and
        // APPLYING_PATCH so the progress and size labels follow the callbacks. Popup states draw
        // once, so the popup is not reopened every frame.
        if (m_LastUpdateState != m_CurrentState || m_CurrentState == EState.CHECKING || m_CurrentState == EState.APPLY_PATCH || m_CurrentState == EState.APPLYING_PATCH)
        {
            switch (m_CurrentState)
            {
                case EState.PROXY_WARNING:
                    {
                        // With -removeproxy, YES clears the variables and quits while IGNORE
                        // rechecks; without it, IGNORE rechecks and QUIT exits. The click handlers
                        // rely on this button order.
                        if (m_HasRemovedProxyArg)
                        {
                            ShowInteractionPopup(m_ProxyWarningHead, m_ProxyWarningRemoveBody, m_YesString, m_IgnoreString);
                        }
                        else
                        {
                            ShowInteractionPopup(m_ProxyWarningHead, m_ProxyWarningBody, m_IgnoreString, m_QuitString);
                        }
                    }
                    break;
                case EState.CHECKING:
                    {
                        SetStatusLabels(m_CheckingForUpdates, string.Empty, false);
                        // m_Progress starts at 0, which hides the bar until a callback reports
                        // progress.
                        SetDownloadLabels(m_Progress, string.Empty, string.Empty);

                        PlayButtonLabel.text = m_PlayString;
                        PlayButton.isEnabled = false;
                    }
                    break;
                case EState.APPLY_PATCH:
                    {
                        // The status line names old and new versions and the patch-note row
                        // appears; PLAY is relabelled PATCH and enabled, and its click starts
                        // DoPatch.
                        SetStatusLabels(BuildPatchInfoMessage(m_PatchInfo), m_PatchNotes, true);
                        SetDownloadLabels(0.0f, string.Empty, string.Empty);

                        PlayButtonLabel.text = m_PatchString;
                        PlayButton.isEnabled = true;
                    }
                    break;
                case EState.APPLYING_PATCH:
                    {
                        SetStatusLabels(m_ApplyingPatchMessage, string.Empty, false);
                        // The bar follows m_Progress each frame, and the detail line shows
                        // downloaded and total size when PatchInfo knows its size.
                        SetDownloadLabels(m_Progress, m_DownloadTitle, BuildDownloadMessage(m_PatchInfo));

                        PlayButtonLabel.text = m_PatchString;
                        PlayButton.isEnabled = false;
                    }
                    break;
                case EState.DONE:
                    {
                        // A check that found nothing, or an error skipped with the negative
                        // button, shows the up-to-date text with no bar. The else branch is for
                        // DONE after a patch run, where m_LastState is APPLYING_PATCH.
                        if (m_LastState == EState.APPLY_ERROR || m_LastState == EState.CHECK_ERROR || m_LastState == EState.UNEXPECTED || m_LastState == EState.CHECKING)
                        {
                            SetStatusLabels(m_PressPlay, string.Empty, false);
                            SetDownloadLabels(0.0f, string.Empty, string.Empty);
                        }
                        else
                        {
                            // Full bar plus the update-complete title after a successful patch
                            // run.
                            SetStatusLabels(m_PatchComplete, m_PatchNotes, true);
                            SetDownloadLabels(1.0f, m_UpdateComplete, string.Empty);
                        }

                        PlayButtonLabel.text = m_PlayString;
                        PlayButton.isEnabled = true;
                    }
                    break;
                case EState.CHECK_ERROR:
                    {
                        // The reason text is appended below the fixed heading; RETRY reruns the
                        // check and Skip moves to DONE in the click handlers.
                        ShowInteractionPopup(m_GenericErrorHead, m_UpdateErrorBody + m_ErrorMessage, m_RetryString, m_SkipString);
                    }
                    break;
                case EState.APPLY_ERROR:
                    {
                        ShowInteractionPopup(m_GenericErrorHead, m_PatchErrorBody + m_ErrorMessage, m_RetryString, m_SkipString);
                    }
                    break;
                case EState.UNEXPECTED:
                    {
                        ShowInteractionPopup(m_UnexpectedErrorTitle, m_UnexpectedErrorDetails, m_RetryString, m_SkipString);
                    }
                    break;
                case EState.REINSTALL:
                    {
                        // OK opens the client download page and quits; QUIT only quits.
                        ShowInteractionPopup(m_GenericErrorHead, m_OutOfDateClient, m_OkString, m_QuitString);
                    }
                    break;
                
            }
            // Recorded after drawing, so popup states are not drawn again until the state changes.
            m_LastUpdateState = m_CurrentState;
        }
    }

    void ShowInteractionPopup(string head, string body, string positive, string negative)
    {
        InteractionPopupHeadLabel.text = head;
        InteractionPopupBodyLabel.text = body;
        InteractionPopupPositiveButtonLabel.text = positive;
        InteractionPopupNegativeButtonLabel.text = negative;
        InteractionPopup.SetActive(true);
    }

    void SetStatusLabels(string details, string patchNotes, bool showPatchNote)
    {
        StatusDetailsLabel.text = details;
        PatchNotesLabel.text = patchNotes;

        if (showPatchNote) { PatchNote.SetActive(true); }
        else { PatchNote.SetActive(false); }
    }

    void SetDownloadLabels(float progress, string title, string detail)
    {
        // Zero or less hides the bar. Above zero it is shown with a floored percentage, e.g. 0.999
        // shows 99%, so 100% appears only at exactly 1.
        if (progress > 0.0f)
        {
            ProgressBarPercentageLabel.enabled = true;
            ProgressBar.SetActive(true);

            ProgressBarPercentageLabel.text = Mathf.FloorToInt(progress * 100.0f) + "%";
            ProgressBarSlider.value = progress;
        }
        else
        {
            ProgressBarSlider.value = 0.0f;
            ProgressBarPercentageLabel.enabled = false;
            ProgressBar.SetActive(false);
        }
        ProgressDownloadTitleLabel.text = title;
        ProgressDownloadDetailLabel.text = detail;
    }

    /// <summary>
    /// Set once PLAY starts loading the client, so further clicks before Unity's deferred Destroy
    /// removes this object cannot load the bundle twice.
    /// </summary>
    bool destroying = false;
    public void PlayButtonClicked()
    {
        // Clicks during APPLYING_PATCH are ignored even though the button is also disabled then.
        if (destroying || m_CurrentState == EState.APPLYING_PATCH) { return; }

        if (m_CurrentState == EState.APPLY_PATCH)
        {
            DoPatch();
        }
        else
        {
            // In any other state PLAY leaves the launcher: the whole root hierarchy is destroyed
            // and the client bundle is loaded.
            destroying = true;
            //Destroy the root
            UnityEngine.Object.Destroy(this.gameObject.transform.root.gameObject);
            ClientLoader.Instance.LoadClientBundle();
        }
    }

    public void PatchNoteButtonClicked()
    {
        if(!StringExtensions.IsNullOrWhiteSpace(m_PatchInfo.PatchNotes))
        {
            //Only if the patch notes url is a http address
            if (m_PatchInfo.PatchNotes.StartsWith("http://") || m_PatchInfo.PatchNotes.StartsWith("https://"))
            {
                TFUMod.Hooks.OpenURL(m_PatchInfo.PatchNotes);
                //Prevent the second statement
                return;
            }
        }

        TFUMod.Hooks.OpenURL(m_DefaultPatchNoteAddress);
    }

    public void PrivacyButtonClicked()
    {
        TFUMod.Hooks.OpenURL(m_PrivacyPolicyAddress);
    }

    public void TermsButtonClicked()
    {
        TFUMod.Hooks.OpenURL(m_TermsConditionsAddress);
    }

    /// <summary>
    /// Both popup handlers act on m_CurrentState, which is still the state that opened the popup.
    /// </summary>
    public void InteractionPopupPositiveClicked()
    {
        InteractionPopup.SetActive(false);

        switch (m_CurrentState)
        {
            case EState.UNEXPECTED:
            case EState.CHECK_ERROR:
            // RETRY reruns the check and skips the proxy test.
            case EState.APPLY_ERROR: { CheckForPatch(true); } break;

            case EState.PROXY_WARNING:
                {
                    // With -removeproxy the positive button is YES: the process and user proxy
                    // variables are removed and the launcher quits instead of rechecking.
                    if (m_HasRemovedProxyArg)
                    {
                        ProxyEnvironment.ClearUnityProxy();
                        QuitApplication();
                    }
                    else { CheckForPatch(true); }
                }
                break;

            case EState.REINSTALL:
                {
                    TFUMod.Hooks.OpenURL(m_DefaultClientDownloadAddress);
                    QuitApplication();
                }
                break;
        }
    }

    public void InteractionPopupNegativeClicked()
    {
        InteractionPopup.SetActive(false);

        switch (m_CurrentState)
        {
            case EState.UNEXPECTED:
            case EState.CHECK_ERROR:
            case EState.APPLY_ERROR:
                {
                    // Skip records the error state as m_LastState, so DONE shows the up-to-date
                    // wording and enables PLAY without a patch.
                    m_LastState = m_CurrentState;
                    m_CurrentState = EState.DONE;
                }
                break;

            case EState.PROXY_WARNING:
                {
                    // Here the negative button is IGNORE when -removeproxy was given, and QUIT
                    // otherwise.
                    if (m_HasRemovedProxyArg) { CheckForPatch(true); }
                    else { QuitApplication(); }
                }
                break;

            case EState.REINSTALL:
                {
                    QuitApplication();
                }
                break;
        }
    }

    void QuitApplication()
    {
        Application.Quit();
    }
}
