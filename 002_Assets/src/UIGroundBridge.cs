using TextDatabase = TextLookup;
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------------------
// ClassName: UIGroundBridge
// Desc: Handles the groundbridge UI
//--------------------------------------------------------------
public class UIGroundBridge : MonoBehaviour
{
    /// <summary>
    /// Height of the header and description block at the top of the mode panel, in UI units.
    /// </summary>
    private const int TEXT_BLOCK_50_HEIGHT = 84;

    //--------------------------------------------------------------------------
    // Inspector variables

    // Panel containing all objects
    public Transform m_ModeSelectPanel;

    // Background transform for resizing
    public UISprite m_ModeSelectPanelBG;

    //--------------------------------------------------------------------------
    // Member variables

    // Reference to game modes
    List<IGameModeRuleset> m_GameModeRuleSets = new List<IGameModeRuleset>();

    //--------------------------------------------------------------------------
    // Classes

    public class GroundBridgeNodeAdded : TUUIEvent
    {
        /// <summary>
        /// The node whose gameModeTemplateRuleset may add a new selectable mode.
        /// </summary>
        public GameModeImpl mode;
    }

    public class GroundBridgeModeChanged : TUUIEvent
    {
        /// <summary>
        /// Null means the "All" entry was chosen.
        /// </summary>
        public IGameModeRuleset ruleset;
    }

    //--------------------------------------------------------------------------
    // Unity functions

    //--------------------------------------------------------------------------
    // Desc: Awake function
    void Awake()
    {
        EventDispatcher.instance.AddEventListener<GroundBridgeNodeAdded>(this, TUUIEventHandler_GroundBridgeNodeAdded);
    }

    //--------------------------------------------------------------------------
    // UI handling

    //--------------------------------------------------------------------------
    // Desc: Closes the groundbridge scene and the ingame menu
    void OnCloseClicked()
    {
        // Tooltips are disabled before the close is queued so none stays visible while the scene
        // is being torn down.
        foreach (TUUITooltipSource tooltip in
        GetComponentsInChildren<TUUITooltipSource>())
        {
            tooltip.enabled = false;
        }

        // The close and the menu toggle are both dispatched delayed and in this order: the scene
        // closes first, then the in-game menu hides.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gameObject, false), /* delayed */ true);

        IngameMenu.ToggleIngameMenu ingameMenuEvent = new IngameMenu.ToggleIngameMenu();
        ingameMenuEvent.show = false;
        EventDispatcher.instance.DispatchEvent(ingameMenuEvent, /* delayed */ true);
    }

    //--------------------------------------------------------------------------
    // Datastore binding

    //--------------------------------------------------------------------------
    // Desc: Called as nodes are added that may impact play
    void TUUIEventHandler_GroundBridgeNodeAdded(GroundBridgeNodeAdded ev)
    {
		// Nodes without a mode, or whose mode has no template ruleset, are ignored and never
		// consume a datastore slot.
		if (ev.mode == null)
		{
			return;
		}
		
        IGameModeRuleset ruleset = ev.mode.gameModeTemplateRuleset;
        if (ruleset == null)
            return;

        // Ignore this one if the game mode is already active
        foreach (IGameModeRuleset existingRuleset in m_GameModeRuleSets)
        {
            // Reference comparison on the ruleset; a node carrying an already-listed ruleset adds
            // no new slot, so each ruleset appears once.
            if (existingRuleset == ruleset)
                return;
        }

        // Otherwise we'll use this newly added one
        const string DATASTORE_BOUND_PROPERTY = "GroundbridgeModes.Mode";
        // Slots are numbered by arrival order, so the first distinct ruleset binds to
        // GroundbridgeModes.Mode1, the second to Mode2, and so on; OnModeClicked relies on this to
        // map "ModeN" back to m_GameModeRuleSets[N - 1].
        int currentModeCount = m_GameModeRuleSets.Count + 1;
        string boundProperty = DATASTORE_BOUND_PROPERTY + currentModeCount.ToString(); // Datastore is indexed from 1

        TUUIDataStore.instance.SetValue(boundProperty + ".Active", true);
        TUUIDataStore.instance.SetValue(boundProperty + ".ModeName", TextDatabase.Localize("GameMode" + ruleset.name).ToUpper());
        TUUIDataStore.instance.SetValue(boundProperty + ".ModeType", TextManager.Text(ruleset.modeTypeText));
        TUUIDataStore.instance.SetValue(boundProperty + ".Icon", ruleset.groundbridgeIcon);

        m_GameModeRuleSets.Add(ruleset);

        if (m_ModeSelectPanelBG != null)
        {
            // Height grows by 63.5 per listed mode. With three modes: 84 + 0.5 + 63.5 * 3 + 30 =
            // 305, cast to int as 305.
            float newHeight = TEXT_BLOCK_50_HEIGHT + 0.5f +  // Header/description at top
                              ((64f - 0.5f) * m_GameModeRuleSets.Count) +    // Number of gamemode selections
                              30; // Space under the last gate
            // The width is fixed at 396; only the height follows the mode count.
            m_ModeSelectPanelBG.SetDimensions(396, (int)newHeight);

            // Anchoring issues with the content panel, so using expert arithmetic to bottom align it
            float newOffset = 133 - ((TEXT_BLOCK_50_HEIGHT + ((64 - 0.5f) * 8) - (64 - 0.5f)) - ((64 - 0.5f) * m_GameModeRuleSets.Count) - 30);
            m_ModeSelectPanel.localPosition = new Vector3(m_ModeSelectPanel.localPosition.x, newOffset, 0);
        }
    }

    /// <summary>
    ///  - Executed when user clicks one of the gamemode entries in the groundbridge hud
    /// </summary>
    /// <param name="callback_obj">Clicked gameobject</param>
    void OnModeClicked(GameObject callback_obj)
    {
        // Close the ingame menu
        IngameMenu.ToggleIngameMenu ingameMenuEvent = new IngameMenu.ToggleIngameMenu();
        ingameMenuEvent.show = false;
        EventDispatcher.instance.DispatchEvent(ingameMenuEvent, /* delayed */ true);

        const string DATASTORE_BOUND_PROPERTY = "GroundbridgeModes.";

        // The loops run i = 1..8, matching datastore slots Mode1..Mode8. A ninth distinct ruleset
        // would still get a Mode9 slot when added, but it would never be deselected or matched on
        // click here.
        const int MAX_MODES = 9; // 8 Modes and a "All"

        string clickedName = callback_obj.name;

        // Check if 'All' button was clicked
        if (clickedName == "ModeAll")
        {
            // Selecting "All" clears every mode slot, so only one of All or a single mode shows as
            // selected at a time.
            TUUIDataStore.instance.SetValue("GroundbridgeModes.ModeAll.Selected", true);

            // Unselect all game modes
            for (int i = 1; i < MAX_MODES; i++)
            {
                string boundProperty = "Mode" + i.ToString();				
                TUUIDataStore.instance.SetValue(DATASTORE_BOUND_PROPERTY + boundProperty + ".Selected", false);
            }

            // Setup parameters for TUUIEvent that changes the selected game mode
            UIGroundBridge.GroundBridgeModeChanged groundbridgeModeChanged = new UIGroundBridge.GroundBridgeModeChanged();

            // NOTE: passing null as ruleset to indicated selected node is a clear 'all'
            groundbridgeModeChanged.ruleset = null;
            EventDispatcher.instance.DispatchEvent(groundbridgeModeChanged, true);
        }
        else // Otherwise one of the game modes were selected, find out which one
        {
            TUUIDataStore.instance.SetValue("GroundbridgeModes.ModeAll.Selected", false);

            for (int i = 1; i < MAX_MODES; i++)
            {
                string boundProperty = "Mode" + i.ToString();

                // See if the mode that was clicked was found
                if (boundProperty == clickedName)
                {
                    TUUIDataStore.instance.SetValue(DATASTORE_BOUND_PROPERTY + boundProperty + ".Selected", true);

                    // Setup parameters for TUUIEvent that changes the selected game mode
                    UIGroundBridge.GroundBridgeModeChanged groundbridgeModeChanged = new UIGroundBridge.GroundBridgeModeChanged();

                    // minus 1 since index 1..n on the datastore
                    int index = i - 1;
                    // If the clicked slot was bound but fewer rulesets are stored than its number,
                    // this index is out of range; slots are only bound in
                    // TUUIEventHandler_GroundBridgeNodeAdded, which keeps the two in step.
                    groundbridgeModeChanged.ruleset = m_GameModeRuleSets[index];
                    EventDispatcher.instance.DispatchEvent(groundbridgeModeChanged, true);
                }
                else
                {
                    TUUIDataStore.instance.SetValue(DATASTORE_BOUND_PROPERTY + boundProperty + ".Selected", false);
                }
            }
        }

    }
}
