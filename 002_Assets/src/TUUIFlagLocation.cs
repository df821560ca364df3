/*
 * Drives one flag locator on the HUD. Each LateUpdate reads the locator's screen direction and
 * distance, then stops early if SetVisible reports the locator hidden. Otherwise it shows either
 * the on-screen or the off-screen indicator, lays it out, and updates the distance text. It then
 * tints and picks the icon from the located object's FactionComponent. Start caches the local
 * player's faction once, and both the color choice and the icon choice read it. The ten objective
 * values are polled again on every visible frame.
 */
using UnityEngine;


public class TUUIFlagLocation : TUUILocatorHUDInstance
{
    // Colors
    public Color neutralColor;
    /// <summary>
    /// allyColor and enemyColor are from an Autobot viewer's side; SetColor swaps them for a
    /// Decepticon viewer. neutralColor is used when the viewer has neither faction, or when the
    /// flag's faction is neither.
    /// </summary>
    public Color allyColor;
    public Color enemyColor;

    
	/// <summary>
	/// Objective ids looked up through Objectives.GetObjective each frame; a lookup equal to 1 means that
	/// state is active.
	/// </summary>
	[talneria.ObjectiveId] public int AutoBotFlagAtBaseObjective;
	/// <summary>
	/// The AutoBot* ids are read when the located object's faction is DECEPTICON, and the Decep*
	/// ids when it is AUTOBOT. A NO_FACTION object reads only the two Carried ids.
	/// </summary>
	[talneria.ObjectiveId] public int DecepFlagAtBaseObjective;
	[talneria.ObjectiveId] public int AutoBotFlagCarriedObjective;
	[talneria.ObjectiveId] public int DecepFlagCarriedObjective;
	[talneria.ObjectiveId] public int AutoBotFlagDroppedObjective;
	[talneria.ObjectiveId] public int DecepFlagDroppedObjective;
	[talneria.ObjectiveId] public int AutoBotFlagCapturedObjective;
	[talneria.ObjectiveId] public int DecepFlagCapturedObjective;
	[talneria.ObjectiveId] public int AutoBotFlagReturnedObjective;
	[talneria.ObjectiveId] public int DecepFlagReturnedObjective;

    /// <summary>
    /// Read once in Start and never refreshed, so a later faction change is not reflected in colors
    /// or icons.
    /// </summary>
    Faction localPlayerFaction;

    void Start()
    {
        localPlayerFaction = IGameUI.GetFactionClient();
    }

    public override void LateUpdate()
    {
        var newDirection = locatorHUDComponent.GetDirection();
        // Stored in the inherited field before any setter runs, so the calls below work from this
        // frame's distance.
        currentDistance = GetDistanceToLocator();;

        // When SetVisible returns false, none of the setters below run, so sprites, colors and
        // icons keep their last values until the locator is visible again.
        if(!SetVisible(newDirection))
        {
            return;
        }

        SetScreenIndicator(newDirection);
        SetOffsets(newDirection);
        SetScale(newDirection);
        SetRotation(newDirection);
        SetDistanceText();
        SetColor();
        SetStatus();
    }

    /// <summary>
    /// Exactly one of the two objects is active at a time; every direction other than On_Screen
    /// counts as off-screen.
    /// </summary>
    public void SetScreenIndicator(LocatorHUDComponent.LocatorDirection locatorDirection)
    {
        if(locatorDirection == LocatorHUDComponent.LocatorDirection.On_Screen)
        {
            offScreenPanelObject.SetActive(false);
            onScreenObject.SetActive(true);
        }
        else
        {
            offScreenPanelObject.SetActive(true);
            onScreenObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the same sprite name on the on-screen icon and the off-screen icon. The checks are
    /// independent ifs, not else-ifs, so when several objectives equal 1 the last one in the order
    /// AtBase, Carried, Dropped, Captured, Returned wins. For example, Dropped and Returned both at
    /// 1 give Hangar_Button_Close. If none equals 1, the icon keeps its previous name. All ten
    /// lookups run on each call, whatever the flag's faction.
    /// </summary>
    void SetStatus()
    {
        int c_AutoBotFlagAtBaseObjective = Objectives.GetObjective(AutoBotFlagAtBaseObjective);
		int c_DecepFlagAtBaseObjective = Objectives.GetObjective(DecepFlagAtBaseObjective);
		int c_AutoBotFlagCarriedObjective = Objectives.GetObjective(AutoBotFlagCarriedObjective);
		int c_DecepFlagCarriedObjective = Objectives.GetObjective(DecepFlagCarriedObjective);
		int c_AutoBotFlagDroppedObjective = Objectives.GetObjective(AutoBotFlagDroppedObjective);
		int c_DecepFlagDroppedObjective = Objectives.GetObjective(DecepFlagDroppedObjective);
		int c_AutoBotFlagCapturedObjective = Objectives.GetObjective(AutoBotFlagCapturedObjective);
		int c_DecepFlagCapturedObjective = Objectives.GetObjective(DecepFlagCapturedObjective);
		int c_AutoBotFlagReturnedObjective = Objectives.GetObjective(AutoBotFlagReturnedObjective);
		int c_DecepFlagReturnedObjective = Objectives.GetObjective(DecepFlagReturnedObjective);
        var flagObjective = locatorHUDComponent.GetComponent<FactionComponent>();
        // Without a FactionComponent on the locator's object, neither icon is changed.
        if(flagObjective)
        {
            var faction = flagObjective.faction;
            switch(faction)
            {
                // A Decepticon-owned object is driven by the Autobot flag's objective states.
                case GameplayFactionId.DECEPTICON:
                    if (c_AutoBotFlagAtBaseObjective == 1)
                    {
                        iconSprite.spriteName = "Grounbridge_Icon_CTFGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_CTFGM";
                    }
                    if (c_AutoBotFlagCarriedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_ERushGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_ERushGM";
					}
                    if (c_AutoBotFlagDroppedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_Random";
                        offScreenIcon.spriteName = "Grounbridge_Icon_Random";
					}
                    if (c_AutoBotFlagCapturedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_DefenceGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_DefenceGM";
					}
                    if (c_AutoBotFlagReturnedObjective == 1)
					{
                        iconSprite.spriteName = "Hangar_Button_Close";
                        offScreenIcon.spriteName = "Hangar_Button_Close";
					}
                    break;
                // Mirror of the case above: an Autobot-owned object follows the Decepticon flag's
                // objectives.
                case GameplayFactionId.AUTOBOT:
                    if (c_DecepFlagAtBaseObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_CTFGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_CTFGM";
					}
                    if (c_DecepFlagCarriedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_ERushGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_ERushGM";
					}
                    if (c_DecepFlagDroppedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_Random";
                        offScreenIcon.spriteName = "Grounbridge_Icon_Random";
					}
                    if (c_DecepFlagCapturedObjective == 1)
					{
                        iconSprite.spriteName = "Grounbridge_Icon_DefenceGM";
                        offScreenIcon.spriteName = "Grounbridge_Icon_DefenceGM";
					}
                    if (c_DecepFlagReturnedObjective == 1)
					{
                        iconSprite.spriteName = "Hangar_Button_Close";
                        offScreenIcon.spriteName = "Hangar_Button_Close";
					}
                    break;
                // For an object with no faction, only the local player's own side's Carried state
                // matters: carried gives Hangar_Icon_03, anything else gives Hangar_Icon_04. A
                // viewer who is neither Autobot nor Decepticon leaves the icon unchanged.
                case GameplayFactionId.NO_FACTION:
                    if (localPlayerFaction == Faction.AUTOBOT)
					{
                        if(c_AutoBotFlagCarriedObjective == 1)
						{
                            iconSprite.spriteName = "Hangar_Icon_03";
                            offScreenIcon.spriteName = "Hangar_Icon_03";
						}
                        else
						{
                            iconSprite.spriteName = "Hangar_Icon_04";
                            offScreenIcon.spriteName = "Hangar_Icon_04";
						}
					}
                    if (localPlayerFaction == Faction.DECEPTICON)
					{
                        if (c_DecepFlagCarriedObjective == 1)
						{
                            iconSprite.spriteName = "Hangar_Icon_03";
                            offScreenIcon.spriteName = "Hangar_Icon_03";
						}
                        else
						{
                            iconSprite.spriteName = "Hangar_Icon_04";
                            offScreenIcon.spriteName = "Hangar_Icon_04";
						}
					}
                    break;
            }
        }
    }

    /// <summary>
    /// Maps the flag's faction to a color relative to the viewer. For an Autobot viewer, an Autobot
    /// flag gets allyColor and a Decepticon flag gets enemyColor. For a Decepticon viewer the pair
    /// is swapped, so an Autobot flag gets enemyColor and a Decepticon flag gets allyColor. For any
    /// other viewer, both flags stay neutral.
    /// </summary>
    void SetColor()
    {
        Color allyColors = neutralColor;
        Color enemyColors = neutralColor;
        if(localPlayerFaction == Faction.AUTOBOT)
        {
            allyColors = allyColor;
            enemyColors = enemyColor;
        }
        else if(localPlayerFaction == Faction.DECEPTICON)
        {
            allyColors = enemyColor;
            enemyColors = allyColor;
        }

        var flagObjective = locatorHUDComponent.GetComponent<FactionComponent>();
        // Without a FactionComponent, all four sprites keep their current colors.
        if(flagObjective)
        {
            var faction = flagObjective.faction;
            switch(faction)
            {
                case GameplayFactionId.AUTOBOT:
                    offScreenArrow.color = allyColors;
                    offScreenIcon.color = allyColors;
                    arrowSprite.color = allyColors;
                    iconSprite.color = allyColors;
                    break;
                case GameplayFactionId.DECEPTICON:
                    offScreenArrow.color = enemyColors;
                    offScreenIcon.color = enemyColors;
                    arrowSprite.color = enemyColors;
                    iconSprite.color = enemyColors;
                    break;
                // Covers NO_FACTION and any other faction value: all four sprites go neutral
                // regardless of the viewer.
                default:
                    offScreenArrow.color = neutralColor;
                    offScreenIcon.color = neutralColor;
                    arrowSprite.color = neutralColor;
                    iconSprite.color = neutralColor;
                    break;
            }
        }
    }
}
