using UnityEngine;

///////////////////////
//
//  DESC: Script powering the Report Player scene
//
///////////////////////

public class TUUIReportPlayer : MonoBehaviour
{
    public TUUIPopupList popupList;
    public TweenAlpha mainAssetAlphaTween, popupAssetAlphaTween;
    public GameObject dropDownArrow;
    public UILabel dropDownListLabel;
    public UIButton SendBackground;

    private string m_playername;
    private bool repopulatedDDList, dropDownArrowUp;

    private TUUIConnectorClient connectorClient;

    /// <summary>
    /// All five arrays are indexed by the same reason position, so they must stay the same length
    /// and order.
    /// </summary>
    public TextID[] ReasonForReport = new TextID[2];    //Use to populate drop down list
    public TextID[] ReportDescription = new TextID[2];  //Description of the reason
    public OffenceType[] offenceType = new OffenceType[2]; //Offencetype for the connector
    public bool[] AddToIgnore = new bool[2];                           //'Report' will add the player to the local ignore list making all their text invisible
    public bool[] ConfirmAddingToIgnoreList = new bool[2];             //Popup menu confirming the addition to the ignore list

    // Use this for initialization
    void Start()
    {
        // Needs the local user to exist when the scene starts; SendReport looks it up again if it
        // is gone.
        connectorClient = IGameUI.GetLocalUser().GetComponent<TUUIConnectorClient>();

        // Init repopulates in the same first-init state, so this call only repeats the setup.
        PopulateDropDownList(true);
        repopulatedDDList = false;

        Init();
    }

    //Populate the drop down list with the reasons and instructions about how the user must pick one
    void PopulateDropDownList(bool firstInit)
    {
        // One reason per line with no trailing newline; order must match the parallel arrays
        // below.
        string reasonList = string.Empty;
        for (int i = 0; i < ReasonForReport.Length; ++i)
        {
            if (i == ReasonForReport.Length - 1)
            {
                reasonList += TextManager.Text(ReasonForReport[i]);
            }
            else
            {
                reasonList += TextManager.Text(ReasonForReport[i]) + '\n';
            }
        }

        // On first init only the "please select" prompt is visible; the real list appears after
        // the first interaction.
        if (firstInit == true)
        {
            TUUIDataModel.instance.SetValue<bool>("ReportPlayer.PleaseSelectActive", true);
            TUUIDataModel.instance.SetValue<float>("ReportPlayer.PopupListAlpha", 0.0f);
        }
        else
        {
            TUUIDataModel.instance.SetValue<bool>("ReportPlayer.PleaseSelectActive", false);
            TUUIDataModel.instance.SetValue<float>("ReportPlayer.PopupListAlpha", 1.0f);
        }

        TUUIDataModel.instance.SetValue<string>("ReportPlayer.DropDownItems", reasonList);
    }

    void Init()
    {
        m_playername = TUUIDataModel.instance.GetValue<string>("ReportPlayer.Playername");
        repopulatedDDList = false;
        dropDownArrowUp = false;

        PopulateDropDownList(true);

        // The label text is compared against the localized reasons, so the list and lookups must
        // use the same TextManager strings.
        popupList.value = TextManager.Text(ReasonForReport[0]);                                         //Update drop down menu to show the first reason 
        TUUIDataModel.instance.SetValue<string>("ReportPlayer.Desc", TextManager.Text(TextID.ReportSelectCategory));             //Update the back dropdown to show the instruction string
        TUUIDataModel.instance.SetValue<string>("ReportPlayer.ReportingPlayerName", m_playername);
        TUUIDataModel.instance.SetValue<string>("ReportPlayer.PopupText", string.Format(TextManager.Text(TextID.ReportWhoIgnore), m_playername));

        ActivateMainPanel(true);                                                                //Activate the main panel incase the popup menu was previously active last time it opened

        mainAssetAlphaTween.Play(true);

        // Send stays disabled until the list has been opened once via CheckPopupListUpdate.
        SendBackground.isEnabled = false;
    }

    /// <summary>
    /// Runs only once per Init; afterwards the list is shown and Send enabled.
    /// </summary>
    public void CheckPopupListUpdate()
    {
        if (repopulatedDDList == false)
        {
            PopulateDropDownList(false);
            repopulatedDDList = true;

            SendBackground.isEnabled = true;
        }
    }

    //Check to see if the dropdown list is open, if it is, point the arrow up, otherwise point it down
    void CheckDropDownListArrowRotation()
    {
        // Only the flag set on click is compared, so closing the list by other means still turns
        // the arrow back down.
        if (popupList.isOpen == true && dropDownArrowUp == false)
        {
            dropDownArrow.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        else if (popupList.isOpen == false && dropDownArrowUp == true)
        {
            dropDownArrow.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
    }

    void DropDownListClick()
    {
        CheckPopupListUpdate();                                     //Fixes an weird issue that the user cannot see the list, only parts of it, this function re-initializes the drop down list

        if (popupList.isOpen == true)
        {
            dropDownArrow.transform.localEulerAngles = new Vector3(0, 0, 180);
            dropDownArrowUp = true;
        }
        else
        {
            dropDownArrow.transform.localEulerAngles = new Vector3(0, 0, 0);
            dropDownArrowUp = false;
        }
    }

    /// <summary>
    /// Matches localized reason text; returns -1 for anything else, such as the instruction string.
    /// </summary>
    int returnDropDownPos(string message)
    {
        for (int i = 0; i < ReasonForReport.Length; ++i)
        {
            if (message == TextManager.Text(ReasonForReport[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Assumes the message is one of the reasons; -1 would index outside the array.
    /// </summary>
    OffenceType ReturnCurrentOffenceType(string message)
    {
        int pos = returnDropDownPos(message);
        return offenceType[pos];
    }

    void UpdateDescriptions(string message)
    {
        // Skipped until the real list is shown, leaving the instruction text as the description.
        if (repopulatedDDList == true)
        {
            int pos = returnDropDownPos(message);
            TUUIDataModel.instance.SetValue<string>("ReportPlayer.Desc", TextManager.Text(ReportDescription[pos]));
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckDropDownListArrowRotation();
        UpdateDescriptions(dropDownListLabel.text);
    }

    bool CheckIfNeedPopup(string message)
    {
        int pos = returnDropDownPos(message);

        if (pos < 0)
        {
            return false;
        }

        if (ConfirmAddingToIgnoreList[pos] == true)
        {
            return true;
        }

        return false;
    }

    bool CheckIfIgnoringPlayer(string message)
    {
        int pos = returnDropDownPos(message);

        if (pos < 0)
        {
            return false;
        }

        if (AddToIgnore[pos] == true)
        {
            return true;
        }

        return false;
    }

    void ActivateMainPanel(bool state)
    {
        TUUIDataModel.instance.SetValue<bool>("ReportPlayer.CancelButtonActive", state);
        TUUIDataModel.instance.SetValue<bool>("ReportPlayer.CloseButtonActive", state);
        TUUIDataModel.instance.SetValue<bool>("ReportPlayer.SendButtonActive", state);
        TUUIDataModel.instance.SetValue<bool>("ReportPlayer.PopupListActive", state);
    }

    void SendIgnorePlayerEvent()
    {
        AddIgnoreEvent evt = new AddIgnoreEvent();
        evt.playerName = m_playername;
        EventDispatcher.instance.DispatchEvent(evt, true);
    }

    void SendClick()
    {
        // Ignore reasons with confirmation open the popup instead of sending; the Yes/No handlers
        // finish the report.
        if (CheckIfIgnoringPlayer(popupList.value) && CheckIfNeedPopup(popupList.value))
        {
            ActivateMainPanel(false);
            popupAssetAlphaTween.Play(true);
        }
        else if (CheckIfIgnoringPlayer(popupList.value) && !CheckIfNeedPopup(popupList.value))
        {
            SendIgnorePlayerEvent();
            SendReport();
        }
        else
        {
            // Nothing is sent while the instruction string is still selected.
            if (popupList.value == TextManager.Text(TextID.ReportSelectCategory))
            {
                return;
            }

            SendReport();
        }
    }

    void SendReport()
    {
        //Send the connector event that an offence has been made
        if (!connectorClient)
        {
            //find connector
            connectorClient = IGameUI.GetLocalUser().GetComponent<TUUIConnectorClient>();
        }
        // The reason must be a listed one here, since the offence type is looked up by its
        // position.
        connectorClient.SendOffenceReport(m_playername, ReturnCurrentOffenceType(popupList.value), string.Empty);

        //Send a UI to chatbox confirming
        string message = string.Format(TextManager.Text(TextID.ChatBoxReportSent), m_playername);
        IGameUI.GetChat().LocalSystemMessage(message, m_playername, SystemMessageType.All);

        //Close the UI
        mainAssetAlphaTween.Play(false);

        // Closes the whole report scene after the fade starts.
        var uiEvent = new TUUIRoot.TUUIEvent_CloseScene("UIReportPlayer", false);
        EventDispatcher.instance.DispatchEvent(uiEvent, true);
    }

    void CancelClick()
    {
        mainAssetAlphaTween.Play(false);
        
        var uiEvent = new TUUIRoot.TUUIEvent_CloseScene("UIReportPlayer", false);
        EventDispatcher.instance.DispatchEvent(uiEvent, true);
    }

    /// <summary>
    /// Unlike SendClick, these only fade out; the scene close is dispatched by SendReport.
    /// </summary>
    void PopUpYesClick()
    {
        SendIgnorePlayerEvent();
        SendReport();

        popupAssetAlphaTween.Play(false);
        mainAssetAlphaTween.Play(false);
    }

    void PopUpNoClick()
    {
        SendReport();

        popupAssetAlphaTween.Play(false);
        mainAssetAlphaTween.Play(false);
    }
}
