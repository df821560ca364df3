/*
 * Builds the game-mode part of the match scorebar once the game mode reports that it is
 * initialised. OnEnable hooks OnGameModeInitialise into GameModeManager's callback, and OnDisable
 * unhooks it and destroys the spawned panel. On initialise it gets the HUD prefab type from
 * IGameUI, caches and tints the score labels and icon overlays, and then SetActiveGameMode
 * instantiates the matching prefab under this object. The matching Setup method hands that
 * prefab's component the two shared score labels and enables the timer or counter panel it needs.
 * Last, the player's own faction icon and score move to the left anchors and the other faction's
 * to the right.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

////////////////////////
//  
//  Desc: Scorebar management, handles the GM prefab instantation and setup with end/start game events
//
////////////////////////

public class TUUIScorebar : MonoBehaviour
{
    //defaults
    public GameObject defaultElementsObject;        //holds the autobot/decepticon defaults and the animators for the start/end of game (saves reconstructing these animators for each GM)
    public GameObject defencePrefab;                //PREFABS FOR EACH GM
    public GameObject kothPrefab;

    public GameObject tdmPrefab;
    public GameObject ctfPrefab;
    public GameObject tasPrefab;
    public GameObject defence2Prefab;

    //less easily changed elements 
    public GameObject autobotScoreObject;
    /// <summary>
    /// Fetched in OnGameModeInitialise and stays null until then. Every Setup method passes it to
    /// the mode component, which writes the score into it.
    /// </summary>
    private UILabel autobotScoreLabelComponent;
    private int autobotScoreCurrent;

    public GameObject decepticonScoreObject;
    private UILabel decepticonScoreLabelComponent;
    private int decepticonScoreCurrent;

    public Color autobotColor;
    public Color decepticonColor;
    public GameObject autobotIconPanel;
    public GameObject autobotIconOverlay;
    private UISprite autobotIconOverlaySpriteComponent;

    public GameObject decepticonIconPanel;
    public GameObject decepticonIconOverlay;
    private UISprite decepticonIconOverlaySpriteComponent;

    public GameObject leftIconAnchor;
    public GameObject leftScoreAnchor;
    public GameObject rightIconAnchor;
    public GameObject rightScoreAnchor;

    //Specific components to be changed
    TUUIScorebarTDM TDMComponent;
    private TUUIScorebarCTF CTFComponent;
    private TUUIScorebarTAS TASComponent;
    private TUUIScorebarDefenceManager defenceManagerComponent;
    private TUUIScorebarKOTH KOTHComponent;
    private TUUIScorebarDefenceV2Manager defenceV2ManagerComponent;

    public GameObject timerPanel;
    public GameObject counterPanel;

    //variables
    private GameObject gameModePanel;
    /// <summary>
    /// Local Y position given to the instantiated game-mode panel, relative to this object.
    /// </summary>
    public float gameModeSectionYOffset = -52.5f;

    /// <summary>
    /// Shows the default elements and shares the score labels. The counter panel is enabled only if
    /// it is assigned, but the reference is passed on either way, even when it is null.
    /// </summary>
    void SetupDefence(GameObject instance)
    {
        defaultElementsObject.SetActive(true);

        defenceManagerComponent = instance.GetComponent<TUUIScorebarDefenceManager>();
        defenceManagerComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        defenceManagerComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        if (counterPanel != null)
        {
            counterPanel.SetActive(true);
        }
        defenceManagerComponent.counterPanel = counterPanel;
    }

    /// <summary>
    /// Same wiring as defence, but it enables the timer panel instead of the counter.
    /// </summary>
    void SetupKOTH(GameObject instance)
    {
        defaultElementsObject.SetActive(true);

        KOTHComponent = instance.GetComponent<TUUIScorebarKOTH>();
        KOTHComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        KOTHComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        if (timerPanel != null)
        {
            timerPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Same wiring as KOTH, with the timer panel shown.
    /// </summary>
    void SetupTDM(GameObject instance)
    {
        defaultElementsObject.SetActive(true);

        TDMComponent = instance.GetComponent<TUUIScorebarTDM>();
        TDMComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        TDMComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        if (timerPanel != null)
        {
            timerPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Same wiring as TDM, with the timer panel shown.
    /// </summary>
    void SetupCTF(GameObject instance)
    {
        defaultElementsObject.SetActive(true);

        CTFComponent = instance.GetComponent<TUUIScorebarCTF>();
        CTFComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        CTFComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        if (timerPanel != null)
        {
            timerPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides both score labels and both faction icon panels, yet still passes the hidden labels to
    /// the TAS component.
    /// </summary>
    void SetupTAS(GameObject instance)
    {
        //hide the scoring objects, the CTF prefab has flag comabt instead
        autobotScoreObject.SetActive(false);
        decepticonScoreObject.SetActive(false);

        autobotIconPanel.SetActive(false);
        decepticonIconPanel.SetActive(false);

        defaultElementsObject.SetActive(true);

        TASComponent = instance.GetComponent<TUUIScorebarTAS>();
        TASComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        TASComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        if (timerPanel != null)
        {
            timerPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Clears both score texts and hides the counter panel while still handing the counter to the
    /// manager. If the timer carries a TUUITimer, that timer is set to count up.
    /// </summary>
    void SetupDefence2(GameObject instance)
    {
        defaultElementsObject.SetActive(true);

        defenceV2ManagerComponent = instance.GetComponent<TUUIScorebarDefenceV2Manager>();
        defenceV2ManagerComponent.autobotScoreLabelComponent = autobotScoreLabelComponent;
        defenceV2ManagerComponent.decepticonScoreLabelComponent = decepticonScoreLabelComponent;

        //Turn off the .score portion of the UI
        autobotScoreLabelComponent.text = string.Empty;
        decepticonScoreLabelComponent.text = string.Empty;

        if (counterPanel != null)
        {
            counterPanel.SetActive(false);
        }

        TUUITimer tuuiTimer = null;
        if (timerPanel != null)
        {
            timerPanel.SetActive(true);
            tuuiTimer = timerPanel.GetComponent<TUUITimer>();
        }

        if (tuuiTimer != null)
        {
            tuuiTimer.timeAscending = true;
        }
        defenceV2ManagerComponent.counterPanel = counterPanel;
    }

    /// <summary>
    /// Maps each supported type to its prefab field. None or any other type returns null, and so
    /// does a prefab field left unassigned, which Unity treats as null.
    /// </summary>
    GameObject GetPrefabFromType(ScorebarPrefabType type)
    {

        if (type == ScorebarPrefabType.Defence)
        {
            return defencePrefab;
        }
        else if (type == ScorebarPrefabType.DefenceV2)
        {
            return defence2Prefab;
        }
        else if (type == ScorebarPrefabType.KOTH)
        {
            return kothPrefab;
        }
        else if (type == ScorebarPrefabType.CTF)
        {
            return ctfPrefab;
        }
        else if (type == ScorebarPrefabType.TAS)
        {
            return tasPrefab;
        }
        else if (type == ScorebarPrefabType.TDM)
        {
            return tdmPrefab;
        }
        return null;
    }

    /// <summary>
    /// The timer and counter are hidden first, so only the Setup for the chosen mode turns back on
    /// the one it needs. When no prefab is found, no panel is created and the default elements are
    /// hidden.
    /// </summary>
    void SetActiveGameMode(ScorebarPrefabType type)
    {
        //make sure these are not active before instantiating a new copy instead
        if (timerPanel != null)
        {
            timerPanel.SetActive(false);
        }

        if (counterPanel != null)
        {
            counterPanel.SetActive(false);
        }

        GameObject newPrefab = GetPrefabFromType(type);

        //if we have found it, setup the GM specific shite!
        if (newPrefab)
        {
            gameModePanel = NGUITools.AddChild(gameObject, newPrefab);
            // The Vector2 becomes a position with z 0, so the panel sits at x 0 and the configured
            // Y offset.
            gameModePanel.transform.localPosition = new Vector2(0, gameModeSectionYOffset);

            if (type == ScorebarPrefabType.Defence)
            {
                SetupDefence(gameModePanel);

            }
            else if (type == ScorebarPrefabType.TDM)
            {
                SetupTDM(gameModePanel);
            }
            else if (type == ScorebarPrefabType.CTF)
            {
                SetupCTF(gameModePanel);
            }
            else if (type == ScorebarPrefabType.TAS)
            {
                SetupTAS(gameModePanel);
            }
            else if (type == ScorebarPrefabType.KOTH)
            {
                SetupKOTH(gameModePanel);
            }
            else if (type == ScorebarPrefabType.DefenceV2)
            {
                SetupDefence2(gameModePanel);
            }

            // Returning here keeps the default elements that the Setup method just activated.
            return;
        }
        defaultElementsObject.SetActive(false);
    }

    public TUUIScorebar()
    {
        autobotScoreCurrent = 0;
        decepticonScoreCurrent = 0;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one handler per enable, so re-enabling
    /// does not stack handlers.
    /// </summary>
    void OnEnable()
    {
        GameModeManager.OnInitialisedCallback += OnGameModeInitialise;
    }

    /// <summary>
    /// The order matters: labels and overlays must be cached before SetActiveGameMode, because
    /// every Setup method copies the label references.
    /// </summary>
    void OnGameModeInitialise()
    {
        ScorebarPrefabType gmType = IGameUI.GetGameModeHUDPrefab();

        //  If GM is not supported or GM not running, return;
        if (gmType == ScorebarPrefabType.None)
        {
            // An unsupported or missing game mode hides the default elements and leaves the labels
            // uncached.
            defaultElementsObject.SetActive(false);
            return;
        }

        //  GameMode has been initialised successfully. Load scorebar prefabs and configure them.
        autobotScoreLabelComponent = autobotScoreObject.GetComponent<UILabel>();
        decepticonScoreLabelComponent = decepticonScoreObject.GetComponent<UILabel>();

        autobotIconOverlaySpriteComponent = autobotIconOverlay.GetComponent<UISprite>();
        decepticonIconOverlaySpriteComponent = decepticonIconOverlay.GetComponent<UISprite>();

        autobotIconOverlaySpriteComponent.color = autobotColor;
        decepticonIconOverlaySpriteComponent.color = decepticonColor;

        // This runs before the faction layout, so the mode panel exists even when the faction
        // turns out to be UNKNOWN.
        SetActiveGameMode(gmType);

        //align the scoreboard according to the team we are
        Faction factionForLevel = IGameUI.GetFactionClient(null);

        // With an unknown faction, icons and scores keep the positions they were authored with.
        if (factionForLevel == Faction.UNKNOWN)
        {
            return;
        }
        
        Transform autobotIconTrans = autobotIconPanel.transform;
        Transform DecepticonIconTrans = decepticonIconPanel.transform;
        Transform  autobotScoreTrans = autobotScoreObject.transform;
        Transform DecepticonScoreTrans = decepticonScoreObject.transform;
        // The player's faction takes the left side. Left pivot anchors that label's left edge at
        // its anchor, and the opposing label anchors its right edge.
        if (factionForLevel == Faction.AUTOBOT)
        {
            //autobot are on the left
            autobotScoreLabelComponent.pivot = UIWidget.Pivot.Left;
            decepticonScoreLabelComponent.pivot = UIWidget.Pivot.Right;

            autobotIconTrans.position = leftIconAnchor.transform.position;
            autobotScoreTrans.position = leftScoreAnchor.transform.position;

            DecepticonIconTrans.position = rightIconAnchor.transform.position;
            DecepticonScoreTrans.position = rightScoreAnchor.transform.position;
        }

        // Mirror of the Autobot case, so a Decepticon player also sees their own side on the left.
        if (factionForLevel == Faction.DECEPTICON)
        {
            autobotScoreLabelComponent.pivot = UIWidget.Pivot.Right;
            decepticonScoreLabelComponent.pivot = UIWidget.Pivot.Left;

            DecepticonIconTrans.position = leftIconAnchor.transform.position;
            DecepticonScoreTrans.position = leftScoreAnchor.transform.position;

            autobotIconTrans.position = rightIconAnchor.transform.position;
            autobotScoreTrans.position = rightScoreAnchor.transform.position;
        }
    }

    /// <summary>
    /// Removes the handler before destroying the panel, so a later initialise callback does not
    /// reach this disabled scorebar.
    /// </summary>
    void OnDisable()
    {
        GameModeManager.OnInitialisedCallback -= OnGameModeInitialise;

        Destroy(gameModePanel);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
