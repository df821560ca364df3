/*
 * Drives one faction's headquarters icon on the Defence scorebar. Each frame, while the game mode
 * is running under a Defense or DefenseV2 ruleset, it reads the shared defence map status and
 * fills the icon by that faction's base health. It then shows or hides lane connectors depending
 * on whether the HQ has a shield, and pulses a glow while the HQ is under attack. Start must run
 * first, because it caches the sprites, tween and ruleset that Update relies on. Stopping the glow
 * is split between Update, which gives the tween a finish callback, and EndGlow, which disables
 * the tween when its last pass ends.
 */
using Fabric;
using UnityEngine;
using Jboy;
using Logging;
using WelreLia;

using uLobby;
using talneria;

public class TUUIScorebarDefenceBaseGlow : MonoBehaviour
{
    /// <summary>
    /// Faction whose headquarters this widget shows; the viewer's own faction is read separately
    /// each frame and only decides which connector arrays are toggled.
    /// </summary>
    public Faction faction;
    public GameObject glowObject;
    public GameObject iconObject;
    /// <summary>
    /// Connector sets are grouped by the viewer's faction; the MultiLane arrays are only touched
    /// when the map has a top lane.
    /// </summary>
    public GameObject[] autobotPlayerBaseSingleLaneConnectors;
    public GameObject[] autobotPlayerBaseMultiLaneConnectors;
    public GameObject[] decepticonPlayerBaseSingleLaneConnectors;
    public GameObject[] decepticonPlayerBaseMultiLaneConnectors;

    private TweenAlpha glowTween = null;
    private UISprite glowSprite = null;
    private UISprite iconSprite = null;

    private GameModeManager gameModeManager = null;
    /// <summary>
    /// Read once in Start, so a ruleset change after Start is not seen by Update.
    /// </summary>
    private WelreLia.GameModeRulesetId rulesetId = (WelreLia.GameModeRulesetId)0;

    // Use this for initialization
    private void Start()
    {
        this.glowTween = this.glowObject.GetComponent<TweenAlpha>();
        this.glowSprite = this.glowObject.GetComponent<UISprite>();
        this.iconSprite = this.iconObject.GetComponent<UISprite>();

        this.gameModeManager = GameModeManager.Get();
        this.rulesetId = this.gameModeManager.GameModeRuleset.rulesetId;
    }

    private void Update()
    {
        // Only needed in Defence
        if (true != this.gameModeManager.IsRunning)
        {
            return;
        }
        // Both Defence ruleset variants pass; under any other ruleset the widget is left
        // untouched.
        if ((this.rulesetId != WelreLia.GameModeRulesetId.Defense) &&
            (this.rulesetId != WelreLia.GameModeRulesetId.DefenseV2))
            
        {
            return;
        }

        // Grab the status
        GameModeDefenceStatus status = IGameUI.GetDefenceMapStatus();
        if(null == status)
        {
            return;
        }

        // Base health is treated as a 0–100 percentage, e.g. 75 gives a fill of 0.75.
        this.iconSprite.fillAmount = status.GetFactionBaseHealth(this.faction) / 100f;

        // Update the local player's faction
        Faction faction = IGameUI.GetFactionClient(null);

        // Autobots
        if (faction == Faction.AUTOBOT)
        {
            // Shield
            if (true == status.DoesHQHaveShield(this.faction))
            {
                // Connections
                foreach (GameObject connector in this.autobotPlayerBaseSingleLaneConnectors)
                {
                    // The local `faction` read just above is the viewer's faction, while
                    // this.faction is the HQ on display; a viewer in neither faction changes no
                    // connectors.
                    connector.SetActive(true);
                }
                // Multi-lane connectors are only changed when the top lane has entries; on a
                // single-lane map they keep whatever state they already had.
                if (status.m_topLaneStatuses.Count > 0)
                {
                    foreach (GameObject connector in this.autobotPlayerBaseMultiLaneConnectors)
                    {
                        connector.SetActive(true);
                    }
                }
            }
            else
            {
                // Connections
                foreach (GameObject connector in this.autobotPlayerBaseSingleLaneConnectors)
                {
                    // Without a shield the same connectors are hidden, mirroring the shielded
                    // branch.
                    connector.SetActive(false);
                }
                if (status.m_topLaneStatuses.Count > 0)
                {
                    foreach (GameObject connector in this.autobotPlayerBaseMultiLaneConnectors)
                    {
                        connector.SetActive(false);
                    }
                }
            }
        }
        // Decepticons
        else if (faction == Faction.DECEPTICON)
        {
            // Shield
            if (true == status.DoesHQHaveShield(this.faction))
            {
                // Connections
                foreach (GameObject connector in this.decepticonPlayerBaseSingleLaneConnectors)
                {
                    // Same shield rule as the Autobot branch, applied to the Decepticon viewer's
                    // connector set.
                    connector.SetActive(true);
                }
                if (status.m_topLaneStatuses.Count > 0)
                {
                    foreach (GameObject connector in this.decepticonPlayerBaseMultiLaneConnectors)
                    {
                        connector.SetActive(true);
                    }
                }
            }
            else
            {
                // Connections
                foreach (GameObject connector in this.decepticonPlayerBaseSingleLaneConnectors)
                {
                    connector.SetActive(false);
                }
                if (status.m_topLaneStatuses.Count > 0)
                {
                    foreach (GameObject connector in this.decepticonPlayerBaseMultiLaneConnectors)
                    {
                        connector.SetActive(false);
                    }
                }
            }
        }

        // Glow
        if (true == status.IsHQUnderAttack(this.faction))
        {
            // Each flag is checked first, so the looping tween is set up once when an attack
            // starts instead of being restarted every frame.
            if (false == this.glowSprite.enabled)
            {
                this.glowSprite.enabled = true;
            }
            if (false == this.glowTween.enabled)
            {
                this.glowTween.enabled = true;
                // Loop keeps the glow pulsing; clearing the callback and receiver cancels any
                // EndGlow request left over from an earlier fade-out.
                this.glowTween.style = UITweener.Style.Loop;
                this.glowTween.callWhenFinished = string.Empty;
                this.glowTween.eventReceiver = null;
            }
        }
        else
        {
            if (true == this.glowSprite.enabled)
            {
                // The glow sprite is hidden at once, while the tween is only told to finish its
                // current pass.
                this.glowSprite.enabled = false;
            }
            if (true == this.glowTween.enabled)
            {
                // Once makes the tween stop after its current pass, and NGUI then sends EndGlow to
                // this object; EndGlow disables the tween so the next attack enables it again.
                this.glowTween.style = UITweener.Style.Once;
                this.glowTween.callWhenFinished = "EndGlow";
                this.glowTween.eventReceiver = this.gameObject;
            }
        }
    }
    /// <summary>
    /// Target of the callWhenFinished message, so it must stay on this GameObject under exactly
    /// this name.
    /// </summary>
    private void EndGlow()
    {
        this.glowTween.enabled = false;
    }
}
