/*
 * Mirrors one defence tower on the HUD. Each frame it reads the defence map status from IGameUI,
 * picks the lane list from the lane number, and takes the tower status at the slot index. It then
 * sets the health bar fill and tints the off-screen marker, icon and arrow with the faction
 * colours and sprite held by the locator HUD component. Start caches the four sprites, so all four
 * objects must carry a UISprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUUIDefenceTower : MonoBehaviour
{
    public int lane;
    public int slot;

    public GameObject healthBarObject;
    UISprite healthBarSprite;
    public GameObject assetPanel;
    public float health;
    public LocatorHUDComponent locatorHUDComponent;

    public GameObject offScreenObject;
    UISprite offScreenSprite;
    public GameObject iconObject;
    UISprite iconSprite;
    public GameObject arrowObject;
    UISprite arrowSprite;
 
	void Start()
    {
        healthBarSprite = healthBarObject.GetComponent<UISprite>();
        offScreenSprite = offScreenObject.GetComponent<UISprite>();
        iconSprite = iconObject.GetComponent<UISprite>();
        arrowSprite = arrowObject.GetComponent<UISprite>();
}
	
	void Update()
    {
        // Don't bother updating if we don't have valid slot and lane values
        if (lane < 1 || slot < 0)
        {
            return;
        }

        GameModeDefenceStatus defenceMapStatus = IGameUI.GetDefenceMapStatus();
        List<GameModeObjectStatus> laneStatuses = null;

        if (lane == 1)
        {
            laneStatuses = defenceMapStatus.m_topLaneStatuses;
        }
        else if (lane == 2)
        {
            laneStatuses = defenceMapStatus.m_centreLaneStatuses;
        }
        else if (lane == 3)
        {
            laneStatuses = defenceMapStatus.m_bottomLaneStatuses;
        }

        // A lane above 3 matches no branch and leaves the list null, so it is logged here and the
        // frame is skipped.
        if(laneStatuses == null)
        {
            Logging.Logger.Error(UILog.HUD, "laneStatuses is null, supplied lane was " + lane + " supplied slot was " + slot);
            return;
        }

        GameModeObjectStatus towerStatus = laneStatuses[slot];

        // Read as a 0 to 100 percentage; 75 becomes a fill of 0.75 below.
        health = towerStatus.GetHealthPercent();

        healthBarSprite.fillAmount = (((health / 100)));

        // Set the color of the icons and UI based on the Faction Type of this tower
        if (towerStatus.GetFaction() == Faction.AUTOBOT)
        {
            offScreenSprite.color = locatorHUDComponent.autobotColor;
            iconSprite.spriteName = locatorHUDComponent.autobotSprite;
            iconSprite.color = locatorHUDComponent.autobotColor;
            arrowSprite.color = locatorHUDComponent.autobotColor;
        }
        else if (towerStatus.GetFaction() == Faction.DECEPTICON)
        {
            offScreenSprite.color = locatorHUDComponent.decepticonColor;
            iconSprite.spriteName = locatorHUDComponent.decepticonSprite;
            iconSprite.color = locatorHUDComponent.decepticonColor;
            arrowSprite.color = locatorHUDComponent.decepticonColor;
        }
        else
        {
            offScreenSprite.color = locatorHUDComponent.neutralColor;
            iconSprite.spriteName = locatorHUDComponent.neutralSprite;
            iconSprite.color = locatorHUDComponent.neutralColor;
            arrowSprite.color = locatorHUDComponent.neutralColor;
        }

    }
}
