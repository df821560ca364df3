/*
 * Drives the per-frame look of one locator marker. LateUpdate calls these setters after refreshing
 * currentDistance, and every setter reads that shared distance together with the direction the
 * locator component reports. SetVisible chooses between the on-screen object and the off-screen
 * panel from the distance limits, the component's visibility flag and the direction; its result
 * decides whether the other setters run at all. Scale and alpha blend between near and far values
 * taken from per-direction arrays. The rest place and rotate the marker and fill in faction
 * colours, health, shield and mining bars, and distance text.
 */
using UnityEngine;

public partial class TUUILocatorHUDInstance
{
    /// <summary>
    /// Returns true when either panel should show, and LateUpdate skips every other setter when it
    /// is false. A zero maxDistance or minDistance switches that limit off, and both limits are
    /// strict. With min 0 and max 50, a locator at 60 hides both panels, one at 20 shows one of
    /// them, and one at exactly 50 hides both.
    /// </summary>
    protected bool SetVisible(LocatorHUDComponent.LocatorDirection direction)
    {
        var onscreenVisible = false;
        var offscreenVisible = false;

        if (this.locatorHUDComponent.maxDistance == 0f ||
            this.currentDistance < this.locatorHUDComponent.maxDistance)
        {
            if (this.locatorHUDComponent.minDistance == 0f ||
                this.currentDistance > this.locatorHUDComponent.minDistance)
            {
                if (this.locatorHUDComponent.GetVisible())
                {
                    if (direction == LocatorHUDComponent.LocatorDirection.On_Screen)
                    {
                        // With displayJustOffscreen set, an on-screen locator shows neither panel,
                        // so the marker only ever appears while the target is off screen.
                        if (!this.displayJustOffscreen)
                        {
                            onscreenVisible = true;
                        }
                    }
                    else
                    {
                        offscreenVisible = true;
                    }
                }
            }
        }

        // SetActive is called only when the state changes. offScreenPanelObject is used without a
        // check, while onScreenObject is optional and tested first.
        if (this.offScreenPanelObject.activeSelf != offscreenVisible)
        {
            this.offScreenPanelObject.SetActive(offscreenVisible);
        }

        if (this.onScreenObject &&
            this.onScreenObject.activeSelf != onscreenVisible)
        {
            this.onScreenObject.SetActive(onscreenVisible);
        }

        return onscreenVisible || offscreenVisible;
    }

    /// <summary>
    /// Reapplies the sprite and colours only when the faction differs from storedFaction, so the
    /// work runs once per change and not every frame. Any faction other than AUTOBOT or DECEPTICON
    /// uses the neutral sprite and colour. Without a faction component nothing changes, and the
    /// neutral look from Initialise stays.
    /// </summary>
    private void SetFactionElements()
    {
        var factionComponent = this.locatorHUDComponent.factionComponent;
        if (!factionComponent)
        {
            return;
        }

        var faction = factionComponent.faction;
        if (faction == this.storedFaction)
        {
            return;
        }

        this.storedFaction = faction;
        if (faction == GameplayFactionId.AUTOBOT)
        {
            this.iconSprite.spriteName = this.locatorHUDComponent.autobotSprite;
            this.iconSprite.color = this.locatorHUDComponent.autobotColor;
            this.arrowSprite.color = this.locatorHUDComponent.autobotColor;

            // A non-clear offScreenColourOveride leaves the off-screen arrow and icon untouched
            // here; LateUpdate writes the override colour onto the arrow every frame instead.
            if (this.offScreenColourOveride == Color.clear)
            {
                this.offScreenArrow.color = this.locatorHUDComponent.autobotColor;
                if (this.offScreenIcon)
                {
                    this.offScreenIcon.color = this.locatorHUDComponent.autobotColor;
                }
            }
        }
        else if (faction == GameplayFactionId.DECEPTICON)
        {
            this.iconSprite.spriteName = this.locatorHUDComponent.decepticonSprite;
            this.iconSprite.color = this.locatorHUDComponent.decepticonColor;
            this.arrowSprite.color = this.locatorHUDComponent.decepticonColor;

            if (this.offScreenColourOveride == Color.clear)
            {
                this.offScreenArrow.color = this.locatorHUDComponent.decepticonColor;
                if (this.offScreenIcon)
                {
                    this.offScreenIcon.color = this.locatorHUDComponent.decepticonColor;
                }
            }
        }
        else
        {
            this.iconSprite.spriteName = this.locatorHUDComponent.neutralSprite;
            this.iconSprite.color = this.locatorHUDComponent.neutralColor;
            this.arrowSprite.color = this.locatorHUDComponent.neutralColor;

            if (this.offScreenColourOveride == Color.clear)
            {
                this.offScreenArrow.color = this.locatorHUDComponent.neutralColor;
                if (this.offScreenIcon)
                {
                    this.offScreenIcon.color = this.locatorHUDComponent.neutralColor;
                }
            }
        }

        // Resizes the icon to the native size of the sprite just assigned, since the faction
        // sprites may differ in size.
        this.iconSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Looks up the component's per-direction arrays by the enum's integer value, so each array
    /// needs an entry for every direction. At or below minDistance the scale is nearScale, at or
    /// beyond maxDistance it is farScale, and in between it is linear. With min 10, max 110, near 1
    /// and far 0.5, a distance of 60 gives factor 0.5 and scale 0.75.
    /// </summary>
    public void SetScale(LocatorHUDComponent.LocatorDirection direction)
    {
        var enumerator = (int)direction;
        if (!this.locatorHUDComponent.GetDistScalingEnabled()[enumerator])
        {
            return;
        }

        var minDistance = this.locatorHUDComponent.GetDistScalingMinDistance()[enumerator];
        var maxDistance = this.locatorHUDComponent.GetDistScalingMaxDistance()[enumerator];
        var nearScale = this.locatorHUDComponent.GetDistScalingNearScale()[enumerator];
        var farScale = this.locatorHUDComponent.GetDistScalingFarScale()[enumerator];

        var scale = 1f;
        if (this.currentDistance <= minDistance)
        {
            scale = nearScale;
        }
        else if (this.currentDistance >= maxDistance)
        {
            scale = farScale;
        }
        else
        {
            var range = maxDistance - minDistance;
            var distance = this.currentDistance - minDistance;

            var factor = distance / range;

            var scaleDelta = farScale - nearScale;
            var scaleOffset = scaleDelta * factor;
            scale = nearScale + scaleOffset;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.On_Screen)
        {
            if (this.onScreenObject)
            {
                // The Vector2 converts to a Vector3 with z set to 0.
                this.onScreenObject.transform.localScale = new Vector2(scale, scale);
            }
        }
        else
        {
            // Every off-screen direction shares this one panel, but each direction has its own
            // scaling entry.
            this.offScreenPanelObject.transform.localScale = new Vector2(scale, scale);
        }
    }

    /// <summary>
    /// Uses the same near/far blend as SetScale, but over the alpha arrays, and writes the result
    /// to every UIPanel collected in Initialise. With min 0, max 100, near 1 and far 0.2, a
    /// distance of 25 gives 1 + (0.2 - 1) × 0.25 = 0.8.
    /// </summary>
    private void SetAlpha(LocatorHUDComponent.LocatorDirection direction)
    {
        var enumerator = (int)direction;
        if (!this.locatorHUDComponent.GetDistAlphaEnabled()[enumerator])
        {
            return;
        }

        var minDistance = this.locatorHUDComponent.GetDistAlphaMinDistance()[enumerator];
        var maxDistance = this.locatorHUDComponent.GetDistAlphaMaxDistance()[enumerator];
        var nearValue = this.locatorHUDComponent.GetDistAlphaNearValue()[enumerator];
        var farValue = this.locatorHUDComponent.GetDistAlphaFarValue()[enumerator];

        var alpha = 1f;
        if (this.currentDistance <= minDistance)
        {
            alpha = nearValue;
        }
        else if (this.currentDistance >= maxDistance)
        {
            alpha = farValue;
        }
        else
        {
            var range = maxDistance - minDistance;
            var distance = this.currentDistance - minDistance;

            var factor = distance / range;

            var valueDelta = farValue - nearValue;
            var valueOffset = valueDelta * factor;

            alpha = nearValue + valueOffset;
        }

        foreach (var panel in this.panelComponents)
        {
            panel.alpha = alpha;
        }
    }

    /// <summary>
    /// An on-screen locator is projected through two cameras and placed at the result. For
    /// off-screen directions, the method starts from the component's current screen position and
    /// shifts it back from the edge by half the arrow's scale. Straight directions shift by half
    /// the y scale along their one axis; diagonals shift by half the x scale along x and half the y
    /// scale along y.
    /// </summary>
    public void SetOffsets(LocatorHUDComponent.LocatorDirection direction)
    {
        if (direction == LocatorHUDComponent.LocatorDirection.On_Screen)
        {
            // Get locatorHudComponent position in Main Camera (Actual game camera)
            var componentPosition = this.locatorHUDComponent.gameObject.transform.position;
            // Viewport coordinates run from 0 to 1 across the screen in both cameras, so the point
            // found with the game camera can be turned back into a position in the UI camera's
            // world.
            Vector3 screenPos = Camera.main.WorldToViewportPoint(componentPosition);

            // Get UICamera (Camera we render our UI to)
            Vector3 hudPos = this.locatorHUDManager.UICamera.ViewportToWorldPoint(screenPos);
            if (this.onScreenObject)
            {
                this.onScreenObject.transform.position = new Vector3(hudPos.x, hudPos.y, 0);
            }

            return;
        }

        var arrowHalfWidth = this.offScreenArrow.transform.localScale.x / 2f;
        var arrowHalfHeight = this.offScreenArrow.transform.localScale.y / 2f;

        var totalOffset = this.locatorHUDComponent.GetCurrentScreenPos();
        // Moves the icon's anchor one unit toward the edge for straight directions and half a unit
        // on each axis for diagonals.
        var iconAnchorOffset = new Vector2(0, 0);
        if (direction == LocatorHUDComponent.LocatorDirection.Left)
        {
            totalOffset.x = totalOffset.x + arrowHalfHeight;
            iconAnchorOffset.x = -1;
            iconAnchorOffset.y = 0;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Right)
        {
            totalOffset.x = totalOffset.x - arrowHalfHeight;
            iconAnchorOffset.x = 1;
            iconAnchorOffset.y = 0;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Up)
        {
            totalOffset.y = totalOffset.y - arrowHalfHeight;
            iconAnchorOffset.x = 0;
            iconAnchorOffset.y = 1;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Down)
        {
            totalOffset.y = totalOffset.y + arrowHalfHeight;
            iconAnchorOffset.x = 0;
            iconAnchorOffset.y = -1;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Left_Up)
        {
            totalOffset.x = totalOffset.x + arrowHalfWidth;
            totalOffset.y = totalOffset.y - arrowHalfHeight;
            iconAnchorOffset.x = -0.5f;
            iconAnchorOffset.y = 0.5f;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Left_Down)
        {
            totalOffset.x = totalOffset.x + arrowHalfWidth;
            totalOffset.y = totalOffset.y + arrowHalfHeight;
            iconAnchorOffset.x = -0.5f;
            iconAnchorOffset.y = -0.5f;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Right_Up)
        {
            totalOffset.x = totalOffset.x - arrowHalfWidth;
            totalOffset.y = totalOffset.y - arrowHalfHeight;
            iconAnchorOffset.x = 0.5f;
            iconAnchorOffset.y = 0.5f;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Right_Down)
        {
            totalOffset.x = totalOffset.x - arrowHalfWidth;
            totalOffset.y = totalOffset.y + arrowHalfHeight;
            iconAnchorOffset.x = 0.5f;
            iconAnchorOffset.y = -0.5f;
        }

        // Turns the pixel offset into a fraction of the screen size for the anchor. For example,
        // 192 pixels on a 1920-wide screen becomes 0.1.
        var anchorRelativeOffsetX = totalOffset.x / Screen.width;
        var anchorRelativeOffsetY = totalOffset.y / Screen.height;

        this.offScreenHUDAnchor.relativeOffset = new Vector2(anchorRelativeOffsetX, anchorRelativeOffsetY);
        if (this.offScreenIconAnchor)
        {
            this.offScreenIconAnchor.relativeOffset = iconAnchorOffset;
        }
    }

    /// <summary>
    /// Rotates the off-screen arrow about z by the component's current angle, then sets an absolute
    /// rotation on the distance label. Left adds 90, Right subtracts 90 and Up subtracts 180. Any
    /// other direction, including Down and the diagonals, sets the label to 0 degrees whatever the
    /// arrow's angle.
    /// </summary>
    public void SetRotation(LocatorHUDComponent.LocatorDirection direction)
    {
        var rotation = this.locatorHUDComponent.GetCurrentRotation();
        this.offScreenArrow.transform.rotation = Quaternion.Euler(0, 0, rotation);

        var labelRotation = 0f;
        if (direction == LocatorHUDComponent.LocatorDirection.Left)
        {
            labelRotation = rotation + 90;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Right)
        {
            labelRotation = rotation - 90;
        }

        if (direction == LocatorHUDComponent.LocatorDirection.Up)
        {
            labelRotation = rotation - 180;
        }

        if (this.offScreenDistanceLabel)
        {
            this.offScreenDistanceLabel.gameObject.transform.rotation = Quaternion.Euler(0, 0, labelRotation);
        }
    }

    /// <summary>
    /// Shows and fills the health bar only when the target has a health component, and hides it
    /// otherwise. Active and enabled flags are written only when they change. When a shield sprite
    /// exists, the component asks for a shield bar and maxShields is positive, both ratios are
    /// halved so the two bars share the fill range. Otherwise health alone fills the bar.
    /// </summary>
    private void SetHealthbar()
    {
        if (!this.healthbarSprite)
        {
            return;
        }

        if (this.locatorHUDComponent.healthComponent)
        {
            if (!this.healthbarObject.activeSelf)
            {
                this.healthbarObject.SetActive(true);
            }

            if (!this.healthbarSprite.enabled)
            {
                this.healthbarSprite.enabled = true;
            }

            var health = this.locatorHUDComponent.healthComponent.m_Health;
            var maxHealth = this.locatorHUDComponent.healthComponent.m_MaxHealth;
            if (this.shieldbarSprite)
            {
                var shields = this.locatorHUDComponent.healthComponent.m_Shields;
                var maxShields = this.locatorHUDComponent.healthComponent.m_MaxShields;
                if (this.locatorHUDComponent.shieldBar &&
                    maxShields > 0)
                {
                    if (!this.shieldbarObject.activeSelf)
                    {
                        this.shieldbarObject.SetActive(true);
                    }

                    if (!this.shieldbarSprite.enabled)
                    {
                        this.shieldbarSprite.enabled = true;
                    }

                    this.healthbarSprite.fillAmount = (health / maxHealth) / 2;
                    this.shieldbarSprite.fillAmount = (shields / maxShields) / 2;
                    // Returns here so the unhalved health fill below cannot overwrite the halved
                    // one.
                    return;
                }
            }

            this.healthbarSprite.fillAmount = health / maxHealth;
        }
        else
        {
            if (this.healthbarObject.activeSelf)
            {
                this.healthbarObject.SetActive(false);
            }

            if (this.healthbarSprite.enabled)
            {
                this.healthbarSprite.enabled = false;
            }
        }
    }

    /// <summary>
    /// Fills the energon bar with the share of the mining site's lifetime still remaining. It does
    /// nothing without a mining site component or an energon sprite; Initialise assigns that sprite
    /// only when a mining site exists.
    /// </summary>
    private void SetMiningLifetime()
    {
        if (!this.locatorHUDComponent.miningSiteComponent)
        {
            return;
        }

        if (!this.energonbarSprite)
        {
            return;
        }

        this.energonbarSprite.fillAmount = this.locatorHUDComponent.miningSiteComponent.GetRemainingLifetime()
                                           / this.locatorHUDComponent.miningSiteComponent.lifetime;
    }

    /// <summary>
    /// The "0" format rounds to whole metres, so 12.6 shows as "13m" on whichever of the two labels
    /// exist.
    /// </summary>
    public void SetDistanceText()
    {
        if (this.distanceComponent)
        {
            this.distanceComponent.text = this.currentDistance.ToString("0") + "m";
        }

        if (this.offScreenDistanceLabel)
        {
            this.offScreenDistanceLabel.text = this.currentDistance.ToString("0") + "m";
        }
    }

    /// <summary>
    /// Measures from the local player when one exists and falls back to the main camera. It returns
    /// 0 when neither exists, which hides the marker whenever a positive minDistance is set.
    /// </summary>
    public float GetDistanceToLocator()
    {
        var clientObj = PlayerControlClient.localPlayer;
        if (clientObj)
        {
            return Vector3.Distance(clientObj.transform.position, this.locatorHUDComponent.gameObject.transform.position);
        }

        return Camera.main != null
            ? Vector3.Distance(
                Camera.main.transform.position,
                this.locatorHUDComponent.gameObject.transform.position)
            : 0;
    }
}
