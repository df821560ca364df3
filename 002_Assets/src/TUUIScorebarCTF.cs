/*
 * Drives the capture-the-flag section of the scorebar. Start writes each side's "/target" label
 * with the player's faction on the left, mirrors the x position of the four flag widgets when the
 * owner is a Decepticon, seeds both status texts with the spawning text and runs FlagStatus once.
 * Each frame, Update copies both team scores into the labels that TUUIScorebar handed over and
 * reruns FlagStatus. FlagStatus reads ten objective values and sets each side's flag icon and text
 * from them. SetupCTF assigns the score labels right after instantiating the prefab, which is
 * before Update runs.
 */
using UnityEngine;

//////////////////////
//
//  Desc: Scorebar component script for CTF
//
///////////////////////
public class TUUIScorebarCTF : MonoBehaviour
{
    /// <summary>
    /// Set from code by TUUIScorebar.SetupCTF rather than in the inspector.
    /// </summary>
    [HideInInspector]
    public UILabel autobotScoreLabelComponent;
    [HideInInspector]
    public UILabel decepticonScoreLabelComponent;

    public UILabel FlagStatus_Auto;
    public UILabel FlagStatus_Decep;
    public UILabel FlagStatus_Label;

    public UILabel leftTargetLabel;
    public UILabel rightTargetLabel;

    public UISprite AutobotFlagStatus;
    public UISprite DecepFlagStatus;

    /// <summary>
    /// Each ObjectiveId pair names the objectives FlagStatus reads for one flag state, one per
    /// faction. A read value of 1 means that state applies.
    /// </summary>
    [ObjectiveList.ObjectiveId]
    public int AutoBotFlagAtBaseObjective;
    [ObjectiveList.ObjectiveId]
    public int DecepFlagAtBaseObjective;
    public TextID AtBaseTextID;

    [ObjectiveList.ObjectiveId]
    public int AutoBotFlagCarriedObjective;
    [ObjectiveList.ObjectiveId]
    public int DecepFlagCarriedObjective;
    public TextID CarriedTextID;

    [ObjectiveList.ObjectiveId]
    public int AutoBotFlagDroppedObjective;
    [ObjectiveList.ObjectiveId]
    public int DecepFlagDroppedObjective;
    public TextID DroppedTextID;

    [ObjectiveList.ObjectiveId]
    public int AutoBotFlagCapturedObjective;
    [ObjectiveList.ObjectiveId]
    public int DecepFlagCapturedObjective;
    public TextID CapturedTextID;

    [ObjectiveList.ObjectiveId]
    public int AutoBotFlagReturnedObjective;
    [ObjectiveList.ObjectiveId]
    public int DecepFlagReturnedObjective;
    public TextID ReturnedTextID;

    public TextID SpawningTextID;

    /// <summary>
    /// Stays false when there is no owner network user, so the widgets are then left unmirrored.
    /// </summary>
    private bool swap;

    // Use this for initialization
    void Start()
    {
        int autobotScoreLimit = IGameUI.GetAutobotScoreTarget();
        int decepticonScoreLimit = IGameUI.GetDecepticonScoreTarget();

        Faction playerFaction = IGameUI.GetFactionClient(null);

        // Any faction other than Autobot, UNKNOWN included, puts the Decepticon target on the
        // left.
        if (playerFaction == Faction.AUTOBOT)
        {
            leftTargetLabel.text = '/' + autobotScoreLimit.ToString();
            rightTargetLabel.text = '/' + decepticonScoreLimit.ToString();
        }
        else
        {
            leftTargetLabel.text = '/' + decepticonScoreLimit.ToString();
            rightTargetLabel.text = '/' + autobotScoreLimit.ToString();
        }

        //Setup whether the UI must be swapped
        if (RegistrySingleton<NetworkUserSingleton>.instance && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
        {
            // Uses the network user's own faction, which is a separate source from the IGameUI
            // faction that ordered the target labels above.
            Faction f = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);

            if (f == Faction.DECEPTICON)
            {
                swap = true;
            }
            else
            {
                swap = false;
            }
        }

        if (FlagStatus_Auto)
        {
            //change the X to negative
            Vector3 currentPos = FlagStatus_Auto.transform.position;
            // Negating the world x mirrors the widget around world x 0, not around its parent: an
            // x of 0.4 becomes -0.4.
            if(swap)
                currentPos.x = currentPos.x * -1.0f;
            FlagStatus_Auto.transform.position = currentPos;
        }

        if (FlagStatus_Decep)
        {
            //change the X to negative
            Vector3 currentPos = FlagStatus_Decep.transform.position;
            if (swap)
                currentPos.x = currentPos.x * -1.0f;
            FlagStatus_Decep.transform.position = currentPos;
        }

        if (AutobotFlagStatus)
        {
            //change the X to negative
            Vector3 currentPos = AutobotFlagStatus.transform.position;
            if (swap)
                currentPos.x = currentPos.x * -1.0f;
            AutobotFlagStatus.transform.position = currentPos;
        }

        if (DecepFlagStatus)
        {
            //change the X to negative
            Vector3 currentPos = DecepFlagStatus.transform.position;
            if (swap)
                currentPos.x = currentPos.x * -1.0f;
            DecepFlagStatus.transform.position = currentPos;
        }

        // The spawning text is the starting state, and it stays until one of the objectives reads
        // 1.
        FlagStatus_Auto.text = TextManager.Text(SpawningTextID);
        FlagStatus_Decep.text = TextManager.Text(SpawningTextID);

        FlagStatus();
    }

    // Update is called once per frame
    void Update()
    {
        // Scores are re-read and written every frame, not only on change.
        autobotScoreLabelComponent.text = IGameUI.GetAutobotScore().ToString();
        decepticonScoreLabelComponent.text = IGameUI.GetDecepticonScore().ToString();
        FlagStatus();
    }

    /// <summary>
    /// The checks run in a fixed order, and later matches overwrite earlier ones. If the Autobot
    /// at-base and carried objectives both read 1, the carried icon and text win. Values other than
    /// 1 leave a widget unchanged, so each widget keeps its last state between frames.
    /// </summary>
    void FlagStatus()
    {
        int AutoBotFlagAtBase = Objectives.GetObjective(AutoBotFlagAtBaseObjective);
        int DecepFlagAtBase = Objectives.GetObjective(DecepFlagAtBaseObjective);
        int AutoBotFlagCarried = Objectives.GetObjective(AutoBotFlagCarriedObjective);
        int DecepFlagCarried = Objectives.GetObjective(DecepFlagCarriedObjective);
        int AutoBotFlagDropped = Objectives.GetObjective(AutoBotFlagDroppedObjective);
        int DecepFlagDropped = Objectives.GetObjective(DecepFlagDroppedObjective);
        int AutoBotFlagCaptured = Objectives.GetObjective(AutoBotFlagCapturedObjective);
        int DecepFlagCaptured = Objectives.GetObjective(DecepFlagCapturedObjective);
        int AutoBotFlagReturned = Objectives.GetObjective(AutoBotFlagReturnedObjective);
        int DecepFlagReturned = Objectives.GetObjective(DecepFlagReturnedObjective);

        if (AutoBotFlagAtBase == 1)
        {
            AutobotFlagStatus.spriteName = "Grounbridge_Icon_CTFGM";
            FlagStatus_Auto.text = TextManager.Text(AtBaseTextID);
        }

        if (DecepFlagAtBase== 1)
        {
            DecepFlagStatus.spriteName = "Grounbridge_Icon_CTFGM";
            FlagStatus_Decep.text = TextManager.Text(AtBaseTextID);
        }

        if (AutoBotFlagCarried== 1)
        {
            AutobotFlagStatus.spriteName = "Grounbridge_Icon_ERushGM";
            FlagStatus_Auto.text = TextManager.Text(CarriedTextID);
        }

        if (DecepFlagCarried == 1)
        {
            DecepFlagStatus.spriteName = "Grounbridge_Icon_ERushGM";
            FlagStatus_Decep.text = TextManager.Text(CarriedTextID);
        }

        if (AutoBotFlagDropped == 1)
        {
            AutobotFlagStatus.spriteName = "Grounbridge_Icon_Random";
            FlagStatus_Auto.text = TextManager.Text(DroppedTextID);
        }

        if (DecepFlagDropped == 1)
        {
            DecepFlagStatus.spriteName = "Grounbridge_Icon_Random";
            FlagStatus_Decep.text = TextManager.Text(DroppedTextID);
        }

        // A capture sets both sides: the capturing flag gets its captured icon and text, and the
        // other flag gets the spawning text. A returned check later in the same pass can still
        // overwrite this.
        if (AutoBotFlagCaptured == 1)
        {
            AutobotFlagStatus.spriteName = "Grounbridge_Icon_DefenceGM";
            DecepFlagStatus.spriteName = "Grounbridge_Icon_KOTHGM";
            FlagStatus_Auto.text = TextManager.Text(CapturedTextID);
            FlagStatus_Decep.text = TextManager.Text(SpawningTextID);
        }

        if (DecepFlagCaptured == 1)
        {
            DecepFlagStatus.spriteName = "Grounbridge_Icon_DefenceGM";
            AutobotFlagStatus.spriteName = "Grounbridge_Icon_KOTHGM";
            FlagStatus_Decep.text = TextManager.Text(CapturedTextID);
            FlagStatus_Auto.text = TextManager.Text(SpawningTextID);
        }

        // As the last checks, returned states override any earlier match for that flag in the same
        // pass.
        if (AutoBotFlagReturned == 1)
        {
            AutobotFlagStatus.spriteName = "Hangar_Button_Close";
            FlagStatus_Auto.text = TextManager.Text(ReturnedTextID);
        }

        if (DecepFlagReturned == 1)
        {
            DecepFlagStatus.spriteName = "Hangar_Button_Close";
            FlagStatus_Decep.text = TextManager.Text(ReturnedTextID);
        }
    }   
}
