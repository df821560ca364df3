/*
 * Refreshes the marker after the frame's other updates. Distance comes first because visibility
 * and every setter read currentDistance. Only a visible marker then has its faction, scale,
 * position, rotation, bars and distance text updated, in that order.
 */
using UnityEngine;

public partial class TUUILocatorHUDInstance
{
    public virtual void LateUpdate()
    {
        if (!this.locatorHUDComponent)
        {
            return;
        }

        this.currentDistance = this.GetDistanceToLocator();
        if (this.offScreenColourOveride != Color.clear)
        {
            this.offScreenArrow.color = this.offScreenColourOveride;
        }

        var locatorDirection = this.locatorHUDComponent.GetDirection();
        if (!this.SetVisible(locatorDirection))
        {
            return;
        }

        this.SetFactionElements();
        this.SetScale(locatorDirection);
        this.SetOffsets(locatorDirection);
        this.SetRotation(locatorDirection);
        this.SetHealthbar();
        this.SetMiningLifetime();
        this.SetDistanceText();
    }
}
