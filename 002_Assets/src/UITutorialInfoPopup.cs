/*
 * Shows hangar tutorial messages in a popup, one section per HangarTutorialType.
 * SetCurrentHangarTutorial stores the section's messages and title in static fields shared by all
 * instances, writes the first message to the "MessageBox" DataStore keys, and opens the popup if
 * that section has not been viewed. The popup then steps through the messages with Next and, on
 * Confirm, marks the section viewed and closes itself.
 */
using UnityEngine;
using Fabric;

public class UITutorialInfoPopup : TUUIBaseScene
{
    /// <summary>
    /// This table and the title table below are both indexed by (int)HangarTutorialType, so their
    /// rows must follow the enum's order and each other's.
    /// </summary>
    private static TextID[][] HangarTutorialTextIDs = new TextID[][]
    {
        new TextID[]{ TextID.TutorialContextStatus1, TextID.TutorialContextStatus2 },
        new TextID[]{ TextID.TutorialContextTuning1, TextID.TutorialContextTuning2 },
        new TextID[]{ TextID.TutorialContextResprays },
        new TextID[]{ TextID.TutorialContextFoundry },
        new TextID[]{ TextID.TutorialContextStore },
        new TextID[]{ TextID.TutorialContextGarage },
        new TextID[]{ TextID.TutorialContextAwards },
        new TextID[]{ TextID.TutorialContextProfile },
        new TextID[]{ TextID.TutorialContextDetails },
        new TextID[]{ TextID.TutorialContextRepair }
    };

    private static TextID[] HangarTutorialTitleTextIDs = new TextID[]
    {
        TextID.TutorialContextStatusLabel,
        TextID.TutorialContextTuningLabel,
        TextID.TutorialContextTintsLabel,
        TextID.TutorialContextFoundryLabel,
        TextID.TutorialContextStoreLabel,
        TextID.TutorialContextGarageLabel,
        TextID.TutorialContextAwardsLabel,
        TextID.TutorialContextProfileLabel,
        TextID.TutorialContextDetailsLabel,
        TextID.TutorialContextRepairLabel
    };

    public UIToggle m_ToggleButton;
    private int m_CurrentMessageIndex = 0;
    private static TextID[] m_TutorialTextIDs;
    private static TextID m_TutorialTitleText;
    private static HangarTutorialType m_current_HangarTutorialType = HangarTutorialType.Unknown;

    protected override void InternalStart()
    {
        //Playing a generic popup appear sound
        AudioManager.PostEvent("GUI/Hangar/PopUp_Appear", ActionType.PlaySound, null);

        // Without a root instance, the section is reset to Status before the text is shown.
        if (TUUIRoot.instance == null)
            SetCurrentHangarTutorial(HangarTutorialType.Status); //Set it back to the first tutorial that is in the list

        m_CurrentMessageIndex = 0;
        SetTutorialText(m_CurrentMessageIndex);

        gameObject.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
    }

    public void OnNextClicked(GameObject dummy)
    {
        m_CurrentMessageIndex++;
        // The index stops at the last message, so further Next clicks keep showing it.
        if (m_CurrentMessageIndex >= m_TutorialTextIDs.Length)
            m_CurrentMessageIndex = m_TutorialTextIDs.Length - 1;

        SetTutorialText(m_CurrentMessageIndex);
    }

    public void OnConfirmClicked()
    {
        //Playing a generic popup close sound
        AudioManager.PostEvent("GUI/Hangar/PopUp_Close", ActionType.PlaySound, null);

        // Records the section as viewed, which is the flag SetCurrentHangarTutorial checks before
        // opening the popup.
        HangarManagerClient.SetHangarTutorialViewed((int)m_current_HangarTutorialType);
        m_CurrentMessageIndex = 0;
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gameObject.name, false));
    }

    #region public static functions
    public static void ShowHangarTutorial()
    {
        // Nothing opens once the user has clicked deploy.
        if (!IGameUI.HasUserClickedDeploy())
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UITutorialInfoPopUp", TUUILayer.Popup3));
    }

    public static void SetCurrentHangarTutorial(HangarTutorialType type)
    {
        m_current_HangarTutorialType = type;
        m_TutorialTextIDs = HangarTutorialTextIDs[((int)type)];
        m_TutorialTitleText = HangarTutorialTitleTextIDs[((int)type)];
        // The title and first message go to the DataStore immediately, even when the popup stays
        // closed.
        SetTutorialText(0);

        if (!HangarManagerClient.GetHangarTutorialViewed((int)m_current_HangarTutorialType))
        {
            ShowHangarTutorial();
        }
    }
    #endregion

    #region Static Functions
    /// <summary>
    /// Reads the static section fields, so SetCurrentHangarTutorial must have run first, and index
    /// must fall within the current section's messages.
    /// </summary>
    private static void SetTutorialText(int index)
    {
        DataStore.instance.SetValue<string>("MessageBox.Title", TextManager.Text(m_TutorialTitleText));
        DataStore.instance.SetValue<string>("MessageBox.Text", TextManager.Text(m_TutorialTextIDs[index]));
        // The Next button is enabled only while more messages follow in this section.
        DataStore.instance.SetValue<bool>("MessageBox.NextButtonEnabled", index + 1 < m_TutorialTextIDs.Length);
    }
    #endregion
}
