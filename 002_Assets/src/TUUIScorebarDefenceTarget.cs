/*
 * Shows one defence target on the scorebar, using its GameModeObjectStatus. Each Update recolours
 * and fills an overlay by owner and health, pulses a glow while the target is under attack,
 * toggles its shield icon, and shows connectors for a shielded owner. All four steps run only
 * after Start has cached the overlay and glow components, and only while a status with a blueprint
 * is assigned. The glow is stopped in two stages: UpdateGlow asks for a last pass, and EndGlow
 * resets the colour and disables the tween.
 */
using Fabric;
using UnityEngine;
using Jboy;
using Logging;
using WelreLia;

using uLobby;
using talneria;

public class TUUIScorebarDefenceTarget : MonoBehaviour
{
    public GameModeObjectStatus objectStatus;
    public GameObject overlay;
    private UISprite overlaySprite;
    private UISlider overlaySlider;

    public GameObject glow;
    private UISprite glowSprite;
    private TweenAlpha glowAlpha;

    public GameObject shieldObject;

    public GameObject[] autobotPlayerAutobotConnectors;
    public GameObject[] autobotPlayerDecepticonConnectors;
    public GameObject[] decepticonPlayerAutobotConnectors;
    public GameObject[] decepticonPlayerDecepticonConnectors;

    /// <summary>
    /// Overlay colours by owner; any owner other than the two factions gets neutralColor.
    /// </summary>
    public Color autobotColor;
    public Color decepticonColor;
    public Color neutralColor;

    /// <summary>
    /// Colour the glow sprite is reset to when a glow finishes.
    /// </summary>
    public Color defaultGlowColor;

    // Use this for initialization
    private void Start()
    {
        this.overlaySprite = this.overlay.GetComponent<UISprite>();
        this.overlaySlider = this.overlay.GetComponent<UISlider>();
        this.glowSprite = this.glow.GetComponent<UISprite>();
        this.glowAlpha = this.glow.GetComponent<TweenAlpha>();
    }

    private void UpdateOverlay()
    {
        Faction owner = this.objectStatus.GetFaction();
        if (owner == Faction.AUTOBOT)
        {
            this.overlaySprite.color = this.autobotColor;
        }
        else if (owner == Faction.DECEPTICON)
        {
            this.overlaySprite.color = this.decepticonColor;
        }
        else
        {
            this.overlaySprite.color = this.neutralColor;
        }

        // Health percent 0–100 maps to a slider value of 0–1, e.g. 40 gives 0.4.
        this.overlaySlider.value = this.objectStatus.GetHealthPercent() / 100f;
    }

    private void UpdateGlow()
    {
        if (false == this.objectStatus.IsUnderAttack())
        {
            // Only a running glow is switched to a single final pass; an idle tween is left alone.
            if (true == this.glowAlpha.enabled)
            {
                this.glowAlpha.style = UITweener.Style.Once;
                this.glowAlpha.callWhenFinished = "EndGlow";
                this.glowAlpha.eventReceiver = this.gameObject;
            }
        }
        else if ((true == this.objectStatus.IsUnderAttack()) && (false == this.glowAlpha.enabled))
        {
            // Started only when idle, so an ongoing pulse is not reset each frame; clearing the
            // callback and receiver cancels a pending EndGlow.
            this.glowAlpha.enabled = true;
            this.glowAlpha.style = UITweener.Style.Loop;
            this.glowAlpha.callWhenFinished = string.Empty;
            this.glowAlpha.eventReceiver = null;
        }
    }
    private void EndGlow()
    {
        // Reached through callWhenFinished; resetting the colour here restores the glow's look
        // before the next attack enables the tween again.
        this.glowSprite.color = this.defaultGlowColor;
        this.glowAlpha.enabled = false;
    }

    private void UpdateShield()
    {
        // Unity's bool conversion makes an unassigned or destroyed shield object return early
        // here.
        if (false == this.shieldObject)
        {
            return;
        }

        // If the object is shielded we want to enable the shield and connection
        this.shieldObject.SetActive(this.objectStatus.IsShieldUp());
    }

    /// <summary>
    /// Each flag drives every connector of that faction's colour within the viewer's set; a viewer
    /// in neither faction changes nothing.
    /// </summary>
    private void SetConnections(bool autobotConnector, bool decepticonConnector)
    {
        // Find which faction the user is
        Faction playerFaction = IGameUI.GetFactionClient(null);

        // Enable the connections for the player's faction
        if (playerFaction == Faction.AUTOBOT)
        {
            foreach (GameObject autobotGameObject in this.autobotPlayerAutobotConnectors)
            {
                autobotGameObject.SetActive(autobotConnector);
            }
            foreach (GameObject decepticonGameObject in this.autobotPlayerDecepticonConnectors)
            {
                decepticonGameObject.SetActive(decepticonConnector);
            }
        }
        if (playerFaction == Faction.DECEPTICON)
        {
            foreach (GameObject autobotGameObject in this.decepticonPlayerAutobotConnectors)
            {
                autobotGameObject.SetActive(autobotConnector);
            }
            foreach (GameObject decepticonGameObject in this.decepticonPlayerDecepticonConnectors)
            {
                decepticonGameObject.SetActive(decepticonConnector);
            }
        }
    }
    
    private void UpdateConnections()
    {
        // Only a shielded target shows connectors, and only those in its owner's colour, e.g. a
        // shielded Decepticon-owned target calls SetConnections(false, true).
        if (this.objectStatus.IsShieldUp() == true)
        {
            Faction owner = this.objectStatus.GetFaction();
            if (owner == Faction.AUTOBOT)
            {
                SetConnections(true, false);
            }
            else if (owner == Faction.DECEPTICON)
            {
                SetConnections(false, true);
            }
            else
            {
                SetConnections(false, false);
            }
        }
        else
        {
            SetConnections(false, false);
        }
    }

    private void Update()
    {
        // Guards all four helpers below, each of which dereferences objectStatus.
        if (this.objectStatus == null || this.objectStatus.GetBlueprint() == null)
        {
            return;
        }

        this.UpdateOverlay();
        this.UpdateGlow();
        this.UpdateShield();
        this.UpdateConnections();
    }
}
