/*
 * Shows a capture point's locator marker. Each LateUpdate the base locator class decides
 * visibility and places, scales and rotates the marker. This class then picks the on-screen or
 * off-screen variant, labels the site, and colours it by owner as seen from the local player's
 * faction. It also fills the capture bars from the point's control value. Both the point state and
 * its control value come from the KOTHCapturePointComponent found in Start, and the local faction
 * is read only once there.
 */
using UnityEngine;

public class TUUITASCapturePoint : TUUILocatorHUDInstance
{
	public UILabel OffScreenText;

	public UILabel OnScreenText;

	public Color neutralColor;

	public Color allyColor;

	public Color enemyColor;

	public UISprite[] captureBarSpritesAlly;

	public UISprite[] captureBarSpritesEnemy;

	private KOTHCapturePointComponent kothCapturePointComponent;

	private Faction localPlayerFaction;
    private void Start()
	{
		// The capture point component must sit on the same object as the locator component,
		// because LateUpdate uses it without a null check.
		this.kothCapturePointComponent = base.locatorHUDComponent.GetComponent<KOTHCapturePointComponent>();
		this.localPlayerFaction = IGameUI.GetFactionClient(null);
	}

	public override void LateUpdate()
	{
		LocatorHUDComponent.LocatorDirection direction = base.locatorHUDComponent.GetDirection();
		base.currentDistance = base.GetDistanceToLocator();
		// When the base class hides the marker, nothing else is updated that frame.
		if (!base.SetVisible(direction))
		{
			return;
		}
		this.SetScreenIndicator(direction);
		base.SetOffsets(direction);
		base.SetScale(direction);
		base.SetRotation(direction);
		base.SetDistanceText();
		this.SetSiteID();
		this.SetColor();
		this.SetControlValue(this.kothCapturePointComponent.GetCurrentControlValue(), this.captureBarSpritesAlly, this.captureBarSpritesEnemy);
	}

	public void SetScreenIndicator(LocatorHUDComponent.LocatorDirection dir)
	{
		CapturePointState hillState = this.kothCapturePointComponent.GetHillState();
		// An inactive point hides both indicator variants, whatever the direction.
		if (hillState == CapturePointState.Inactive)
		{
			base.offScreenPanelObject.SetActive(false);
			base.onScreenObject.SetActive(false);
			return;
		}
		if (dir == LocatorHUDComponent.LocatorDirection.On_Screen)
		{
			base.offScreenPanelObject.SetActive(false);
			base.onScreenObject.SetActive(true);
		}
		else
		{
			base.offScreenPanelObject.SetActive(true);
			base.onScreenObject.SetActive(false);
		}
	}

	private void SetSiteID()
	{
		KOTHCapturePointComponent.SiteID siteID = this.kothCapturePointComponent.GetSiteID();
		// Site IDs other than A, B and C leave the labels as they were.
		switch (siteID)
		{
		case KOTHCapturePointComponent.SiteID.A:
			this.OnScreenText.text = "ATTACK";
			this.OffScreenText.text = "ATTACK";
			break;
		case KOTHCapturePointComponent.SiteID.B:
			this.OnScreenText.text = "SPEED";
			this.OffScreenText.text = "SPEED";
			break;
		case KOTHCapturePointComponent.SiteID.C:
			this.OnScreenText.text = "ELITE";
			this.OffScreenText.text = "ELITE";
			break;
		}
	}

	private void SetColor()
	{
		// color ends up as the Autobot owner's colour and text as the Decepticon owner's, seen
		// from the local player: the ally colour for their own faction and the enemy colour for
		// the other. For any other local faction both stay neutral.
		Color color = this.neutralColor;
		Color text = this.neutralColor;
		if (this.localPlayerFaction == Faction.AUTOBOT)
		{
			color = this.allyColor;
			text = this.enemyColor;
		}
		else if (this.localPlayerFaction == Faction.DECEPTICON)
		{
			color = this.enemyColor;
			text = this.allyColor;
		}
		CapturePointState hillState = this.kothCapturePointComponent.GetHillState();
		switch (hillState)
		{
		case CapturePointState.AutobotOwned:
			this.offScreenArrow.color = color;
			this.OffScreenText.color = color;
			this.arrowSprite.color = color;
			this.OnScreenText.color = color;
			break;
		case CapturePointState.DecepticonOwned:
			this.offScreenArrow.color = text;
			this.OffScreenText.color = text;
			this.arrowSprite.color = text;
			this.OnScreenText.color = text;
			break;
		case CapturePointState.Contested:
		// Contested points use the same neutral colour as unowned ones.
		case CapturePointState.Neutral:
			this.offScreenArrow.color = this.neutralColor;
			this.OffScreenText.color = this.neutralColor;
			this.arrowSprite.color = this.neutralColor;
			this.OnScreenText.color = this.neutralColor;
			break;
		}
	}

	/// <summary>
	/// Positive control fills one bar set and negative control fills the other, at a quarter of the
	/// magnitude; for example, val 2 gives fill 0.5 and val -4 gives 1.0 on the opposite set. For
	/// an Autobot player, positive values fill sprites (the ally bars); for any other faction the
	/// roles swap. Zero empties both sets.
	/// </summary>
	private void SetControlValue(float val, UISprite[] sprites, UISprite[] otherSprites)
	{
		if (this.localPlayerFaction == Faction.AUTOBOT)
		{
			if (val > 0f)
			{
				for (int i = 0; i < sprites.Length; i++)
				{
					sprites[i].fillAmount = val * 0.25f;
				}
				for (int j = 0; j < otherSprites.Length; j++)
				{
					otherSprites[j].fillAmount = 0f;
				}
			}
			else
			{
				for (int k = 0; k < sprites.Length; k++)
				{
					sprites[k].fillAmount = 0f;
				}
				for (int l = 0; l < otherSprites.Length; l++)
				{
					otherSprites[l].fillAmount = -val * 0.25f;
				}
			}
		}
		else if (val > 0f)
		{
			for (int m = 0; m < otherSprites.Length; m++)
			{
				otherSprites[m].fillAmount = val * 0.25f;
			}
			for (int n = 0; n < sprites.Length; n++)
			{
				sprites[n].fillAmount = 0f;
			}
		}
		else
		{
			for (int num = 0; num < otherSprites.Length; num++)
			{
				otherSprites[num].fillAmount = 0f;
			}
			for (int num2 = 0; num2 < sprites.Length; num2++)
			{
				sprites[num2].fillAmount = -val * 0.25f;
			}
		}
	}
}
