/*
 * Shows the name, health, shield and badges of the target reported by the proxy HUD manager. With
 * no target, Update fades the panel out and deactivates it when the fade ends. The exception is
 * when a no-hide event is on and a previous target exists; then it keeps showing lastTarget. For a
 * shown target it refreshes the health and shield fills and fades the panel in if hidden. It then
 * resolves the founder or moderator badge once per target and colours the name by comparing the
 * target's faction with the local player's. The panel's top anchor is re-offset per game mode when
 * the game mode manager reports initialisation.
 */
using System;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUITargetDetails : MonoBehaviour
{
	[Serializable]
	public class targetDetailGameModes
	{
		public ScorebarPrefabType gamemode;

		public int topOffset;
        public targetDetailGameModes() : base()
        {
        }
    }

	public TUUIProxyHUDManager proxyHUDManager;

	public GameObject panelAssets;

	public TweenAlpha tweenAssets;

	public UILabel labelName;

	public UISprite spriteHealth;

	public UISprite spriteShield;

	public Color allyColor;

	public Color enemyColor;

	public Color neutralColor;

	public Color allyOutlineColor;

	public Color enemyOutlineColor;

	public Color neutralOutlineColor;

	public UISprite modIcon;

	public UISprite founderIcon;

	public TUUITargetDetails.targetDetailGameModes[] gameModesOffsetList;

	public int defaultOffset;

	private GameObject objectCurrentTarget;

	private HealthComponent healthComponentTarget;

	private Faction playerFaction;

	private ScorebarPrefabType currentGameMode;

	private UIWidget panelAssetWidget;

	private NetworkUserProxyState networkUserStateComponent;

	private bool hasFounderStatusBeenChecked;

	/// <summary>
	/// Set by UISetTargetNoHideEvent; while true, losing the target keeps the last one displayed
	/// instead of hiding the panel.
	/// </summary>
	private bool noHideEnabled;

	/// <summary>
	/// Starts as an empty candidate so Update can read its m_Object before any target has been
	/// seen.
	/// </summary>
	private TargetCandidate lastTarget = new TargetCandidate();
    private void OnEnable()
	{
		// The local faction is read on every enable, so it is refreshed only when the component is
		// enabled again.
		this.playerFaction = IGameUI.GetFactionClient(null);
		this.panelAssetWidget = this.panelAssets.GetComponent<UIWidget>();
		EventDispatcher.instance.AddEventListener<UISetTargetNoHideEvent>(this, new EventDispatcher.EventDelegate<UISetTargetNoHideEvent>(this.SetTargetNoHideEnabled));
		// The anchor offset is recomputed only on game mode initialisation, not every frame.
		GameModeManager.OnInitialisedCallback += new Action(this.UpdateAssetPosition);
	}

	private void OnDisable()
	{
		GameModeManager.OnInitialisedCallback -= new Action(this.UpdateAssetPosition);
	}

	private void SetTargetNoHideEnabled(UISetTargetNoHideEvent gameEvent)
	{
		this.noHideEnabled = gameEvent.noHideEnabled;
	}

	private void SetAssetsInactive()
	{
		this.panelAssets.SetActive(false);
	}

	private void UpdateAssetPosition()
	{
		ScorebarPrefabType gameModeHUDPrefab = IGameUI.GetGameModeHUDPrefab();
		// The anchor is rewritten only when the prefab type differs from the one last applied.
		if (gameModeHUDPrefab == this.currentGameMode)
		{
			return;
		}
		this.currentGameMode = gameModeHUDPrefab;
		// int.MaxValue marks that no entry matched. If several entries share the mode, the last
		// one wins; with no match, defaultOffset is used.
		int num = 2147483647;
		foreach (TUUITargetDetails.targetDetailGameModes targetDetailGameModes in this.gameModesOffsetList)
		{
			if (targetDetailGameModes.gamemode == this.currentGameMode)
			{
				num = targetDetailGameModes.topOffset;
			}
		}
		if (num == 2147483647)
		{
			num = this.defaultOffset;
		}
		this.panelAssetWidget.topAnchor.absolute = num;
	}

	private void UpdateHealth()
	{
		if (this.healthComponentTarget == null)
		{
			return;
		}
		float maxHealth = this.healthComponentTarget.m_MaxHealth;
		float health = this.healthComponentTarget.m_Health;
		// The fills are plain ratios; for example, 300 of 1200 health gives 0.25.
		float fillAmount = health / maxHealth;
		float maxShields = this.healthComponentTarget.MaxShields;
		float shields = this.healthComponentTarget.m_Shields;
		float fillAmount2 = shields / maxShields;
		this.spriteHealth.fillAmount = fillAmount;
		this.spriteShield.fillAmount = fillAmount2;
	}

	/// <summary>
	/// Badges are resolved once per target display. The flag is cleared when the panel hides or
	/// when the target changes.
	/// </summary>
	private void CheckFounder()
	{
		if (this.hasFounderStatusBeenChecked)
		{
			return;
		}
		// Targets with no NetworkUserProxyState in their parents show neither badge.
		if (this.networkUserStateComponent)
		{
			FounderLevel founderLevel = this.networkUserStateComponent.Account.founderLevel;
			if (founderLevel == FounderLevel.NONE)
			{
				this.founderIcon.gameObject.SetActive(false);
				// With no founder level, the mod icon shows only for admin characters.
				this.modIcon.gameObject.SetActive(this.networkUserStateComponent.Character.isAdmin);
			}
			else
			{
				// The sprite name is the faction prefix plus the level; for example, a Decepticon
				// gold founder gives "Founders_D_Gold". A faction other than the two leaves the
				// prefix empty.
				string text = string.Empty;
				Faction faction = this.networkUserStateComponent.Character.faction;
				if (faction == Faction.AUTOBOT)
				{
					text = "Founders_A_";
				}
				else if (faction == Faction.DECEPTICON)
				{
					text = "Founders_D_";
				}
				switch (founderLevel)
				{
				case FounderLevel.BRONZE:
					text += "Bronze";
					break;
				case FounderLevel.SILVER:
					text += "Silver";
					break;
				case FounderLevel.GOLD:
					text += "Gold";
					break;
				case FounderLevel.PLATINUM:
					text += "Plat";
					break;
				}
				this.founderIcon.spriteName = text;
				this.founderIcon.gameObject.SetActive(true);
				this.modIcon.gameObject.SetActive(false);
			}
			this.hasFounderStatusBeenChecked = true;
		}
		else
		{
			this.founderIcon.gameObject.SetActive(false);
			this.modIcon.gameObject.SetActive(false);
			this.hasFounderStatusBeenChecked = true;
		}
	}

	private void Update()
	{
		TargetCandidate currentUITargetInfo = this.proxyHUDManager.currentUITargetInfo;
		if (!currentUITargetInfo.m_Object)
		{
			// Hides unless no-hide is on and a last target exists; in that case the last target
			// stands in for the missing one.
			if (!this.noHideEnabled || !this.lastTarget.m_Object)
			{
				if (this.panelAssets.activeSelf)
				{
					this.objectCurrentTarget = null;
					this.healthComponentTarget = null;
					// The fade-out calls SetAssetsInactive through the tween's finish callback, so
					// the panel is deactivated only once the fade completes.
					this.tweenAssets.eventReceiver = base.gameObject;
					this.tweenAssets.callWhenFinished = "SetAssetsInactive";
					this.tweenAssets.Play(false);
					this.hasFounderStatusBeenChecked = false;
				}
				return;
			}
			currentUITargetInfo = this.lastTarget;
		}
		this.lastTarget = currentUITargetInfo;
		this.healthComponentTarget = currentUITargetInfo.m_ParentHealthComponent;
		this.UpdateHealth();
		if (!this.panelAssets.activeSelf)
		{
			this.panelAssets.SetActive(true);
			// Clearing the callback keeps the fade-in from deactivating the panel when it
			// finishes.
			this.tweenAssets.eventReceiver = null;
			this.tweenAssets.callWhenFinished = null;
			this.tweenAssets.Play(true);
		}
		// CheckFounder runs after networkUserStateComponent is refreshed, and a new target
		// clears the flag so its badge is resolved again.
		if (this.objectCurrentTarget != currentUITargetInfo.m_Object)
		{
			this.hasFounderStatusBeenChecked = false;
		}
		this.objectCurrentTarget = currentUITargetInfo.m_Object;
		// The user state is looked up again every frame, even for an unchanged target.
		this.networkUserStateComponent = GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(this.objectCurrentTarget, true);
		this.CheckFounder();
		// NPCDisplayName takes priority and its key is localised through TextManager. Otherwise
		// the plain display name is used, or empty text when there is none.
		NPCDisplayName componentInParents = GameObjectExtensions.GetComponentInParents<NPCDisplayName>(this.objectCurrentTarget, true);
		if (componentInParents)
		{
			this.labelName.text = TextManager.Text(componentInParents.displayName).ToUpper();
			FactionComponent componentInParents2 = GameObjectExtensions.GetComponentInParents<FactionComponent>(this.objectCurrentTarget, true);
			// Without a FactionComponent, the label keeps the colours it already had.
			if (componentInParents2)
			{
				// NPC factions use the GameplayFactionId enum while players use Faction, so the same ally, enemy
				// and neutral mapping is repeated for each.
				GameplayFactionId faction = componentInParents2.faction;
				// If the local faction is neither Autobot nor Decepticon, the name colours are
				// left unchanged.
				if (this.playerFaction == Faction.AUTOBOT)
				{
					if (faction == GameplayFactionId.AUTOBOT)
					{
						this.labelName.color = this.allyColor;
						this.labelName.effectColor = this.allyOutlineColor;
					}
					else if (faction == GameplayFactionId.DECEPTICON)
					{
						this.labelName.color = this.enemyColor;
						this.labelName.effectColor = this.enemyOutlineColor;
					}
					else
					{
						this.labelName.color = this.neutralColor;
						this.labelName.effectColor = this.neutralOutlineColor;
					}
				}
				else if (this.playerFaction == Faction.DECEPTICON)
				{
					if (faction == GameplayFactionId.AUTOBOT)
					{
						this.labelName.color = this.enemyColor;
						this.labelName.effectColor = this.enemyOutlineColor;
					}
					else if (faction == GameplayFactionId.DECEPTICON)
					{
						this.labelName.color = this.allyColor;
						this.labelName.effectColor = this.allyOutlineColor;
					}
					else
					{
						this.labelName.color = this.neutralColor;
						this.labelName.effectColor = this.neutralOutlineColor;
					}
				}
			}
		}
		else
		{
			DisplayNameProviderClient componentInParents3 = GameObjectExtensions.GetComponentInParents<DisplayNameProviderClient>(this.objectCurrentTarget, true);
			if (componentInParents3)
			{
				this.labelName.text = componentInParents3.displayName.DisplayNamePlain.ToUpper();
			}
			else
			{
				this.labelName.text = string.Empty;
			}
			// The faction is resolved from the target or its parents, and the same ally, enemy and
			// neutral mapping applies.
			Faction faction2 = FactionProvider.GetFaction(this.objectCurrentTarget, true);
			if (this.playerFaction == Faction.AUTOBOT)
			{
				if (faction2 == Faction.AUTOBOT)
				{
					this.labelName.color = this.allyColor;
					this.labelName.effectColor = this.allyOutlineColor;
				}
				else if (faction2 == Faction.DECEPTICON)
				{
					this.labelName.color = this.enemyColor;
					this.labelName.effectColor = this.enemyOutlineColor;
				}
				else
				{
					this.labelName.color = this.neutralColor;
					this.labelName.effectColor = this.neutralOutlineColor;
				}
			}
			else if (this.playerFaction == Faction.DECEPTICON)
			{
				if (faction2 == Faction.AUTOBOT)
				{
					this.labelName.color = this.enemyColor;
					this.labelName.effectColor = this.enemyOutlineColor;
				}
				else if (faction2 == Faction.DECEPTICON)
				{
					this.labelName.color = this.allyColor;
					this.labelName.effectColor = this.allyOutlineColor;
				}
				else
				{
					this.labelName.color = this.neutralColor;
					this.labelName.effectColor = this.neutralOutlineColor;
				}
			}
		}
	}
}
