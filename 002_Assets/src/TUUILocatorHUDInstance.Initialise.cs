/*
 * Caches the marker's sprite, panel and anchor references from its child objects and applies the
 * neutral look, using sprite names and colours taken from the attached locator component. It
 * returns at once when no locator component is attached, which leaves every cached field unset.
 * Optional objects are checked before use, so a prefab can leave out the arrow, icon, health,
 * shield or distance label.
 */
using UnityEngine;

public partial class TUUILocatorHUDInstance
{
    private void Initialise()
    {
        if (!this.locatorHUDComponent)
        {
            return;
        }

        // Collected once here; SetAlpha later writes its alpha to each of these panels.
        this.panelComponents = this.GetComponentsInChildren<UIPanel>();
        if (this.offScreenPanelObject)
        {
            if (!this.locatorHUDComponent.offScreenSprite.IsNullOrWhiteSpace())
            {
                this.offScreenArrow.spriteName = this.locatorHUDComponent.offScreenSprite;
            }

            this.offScreenArrow.MakePixelPerfect();
            this.offScreenHUDAnchor = this.offScreenPanelObject.GetComponent<UIAnchor>();

            // A clear colour means no override, so the arrow starts neutral and SetFactionElements
            // recolours it once a faction is known.
            if (this.offScreenColourOveride == Color.clear)
            {
                this.offScreenArrow.color = this.locatorHUDComponent.neutralColor;
            }
            else
            {
                this.offScreenArrow.color = this.offScreenColourOveride;
            }
        }

        if (this.arrowObject)
        {
            this.arrowSprite = this.arrowObject.GetComponent<UISprite>();
            this.arrowSprite.color = this.locatorHUDComponent.neutralColor;
            if (!this.locatorHUDComponent.offScreenSprite.IsNullOrWhiteSpace())
            {
                this.arrowSprite.spriteName = this.locatorHUDComponent.offScreenSprite;
                this.arrowSprite.MakePixelPerfect();
            }
        }

        if (this.iconObject)
        {
            this.iconSprite = this.iconObject.GetComponent<UISprite>();
            this.iconSprite.spriteName = this.locatorHUDComponent.neutralSprite;
            this.iconSprite.color = this.locatorHUDComponent.neutralColor;
            this.iconSprite.MakePixelPerfect();
        }

        if (this.healthbarObject)
        {
            this.healthbarSprite = this.healthbarObject.GetComponent<UISprite>();
        }

        if (this.shieldbarObject)
        {
            this.shieldbarSprite = this.shieldbarObject.GetComponent<UISprite>();
        }

        if (this.locatorHUDComponent.miningSiteComponent)
        {
            this.energonbarSprite = this.energonbarObject.GetComponent<UISprite>();
            this.energonbarObject.SetActive(true);
        }

        if (this.offScreenDistanceLabel)
        {
            this.offScreenDistanceLabel.gameObject.SetActive(this.locatorHUDComponent.showOffScreenDistance);

            // Puts the label above the arrow at half the arrow's y scale plus 12. For example, an
            // arrow scaled to 40 puts the label at y 32.
            this.offScreenDistanceLabel.gameObject.transform.localPosition = new Vector2(
                x: 0f,
                y: (this.offScreenArrow.transform.localScale.y / 2f) + 12f);
        }
    }
}
