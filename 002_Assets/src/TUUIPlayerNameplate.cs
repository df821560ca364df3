/*
 * Drives a player's floating name label every frame: Update works out group membership first, then
 * refreshes the founder badge, then rewrites the label text and colours. Start caches the label,
 * the local faction and grouping user, and the proxy's state components found from proxyObject,
 * and SetName and CheckFounder read those cached fields later. The group colour applies when the
 * viewer shares a group with this player; otherwise the colour comes from comparing the local
 * faction with the player's faction. Until the proxy reports that the player has spawned into the
 * map, the text, moderator icon and founder icon are hidden.
 */
using UnityEngine;
using TFUMod;

public class TUUIPlayerNameplate : MonoBehaviour
{
	public Color allyColor;
	public Color enemyColor;
	public Color neutralColor;
	public Color groupColor;
	
	public Color allyOutlineColor;
	public Color enemyOutlineColor;
	public Color neutralOutlineColor;
	public Color groupOutlineColor;
	
	public DisplayNameProviderClient displayNameProvider;
	
	public string proxyNameOverride;
	
	public int fontSize;
	
	public GameObject proxyObject;
	
	public GroupingUserClient groupingClient;
	
	public UISprite modIcon;
	public UISprite founderIcon;
	
	private NetworkUserProxyState networkUserStateComponent;
	private GroupingUserClient groupingUser;
	
	private UILabel namePlateLabel;
	private Faction playerFaction;
	
	private bool isGrouped;
	
	private string displayName;
	
	private NetPlayerProxy netPlayerProxy;
	private FounderLevel lastFounderLvl;
	
	/// <summary>
	/// Text and colour are assigned only when they differ from the label's current values. The
	/// outline colour is written together with the fill colour, and only when the fill colour
	/// changes.
	/// </summary>
	void SetName()
	{
		if (!namePlateLabel)
		{
			return;
		}
		
		string desiredString;
		
		// A non-blank override replaces the provider's name. Without an override,
		// displayNameProvider must be assigned.
		if (!proxyNameOverride.IsNullOrWhiteSpace())
		{
			desiredString = proxyNameOverride;
		}
		else
		{
			desiredString = displayNameProvider.displayName.DisplayNamePlain;
		}
		
		if (namePlateLabel.text != desiredString)
		{
			namePlateLabel.text = desiredString;
		}
		
		Color desiredColour = allyColor;
		Color desiredOutlineColour = allyOutlineColor;
		
		// Grouping takes precedence over faction. With no proxy state component, the ally colours
		// set above stay.
		if (isGrouped)
		{
			desiredColour = groupColor;
			desiredOutlineColour = groupOutlineColor;
		}
		else
		{
			if (networkUserStateComponent) {
				desiredColour = GetFactionColor(playerFaction, networkUserStateComponent.Character.faction);
				desiredOutlineColour = GetFactionOutlineColor(playerFaction, networkUserStateComponent.Character.faction);
			}
		}
		
		if (namePlateLabel.color != desiredColour)
		{
			namePlateLabel.color = desiredColour;
			namePlateLabel.effectColor = desiredOutlineColour;
		}
		
		if (networkUserStateComponent)
		{
			// Only the sprite's enabled flag is set here; CheckFounder separately switches the
			// icon's GameObject on and off.
			modIcon.enabled = networkUserStateComponent.Character.isAdmin;
		}
		else
		{
			modIcon.enabled = false;
		}
		
		// This check runs last so that it overrides the text and moderator icon set above while
		// the player has not yet spawned.
		if (netPlayerProxy && !netPlayerProxy.HasPlayerSpawnedIntoMap())
		{
			namePlateLabel.text = string.Empty;
			modIcon.enabled = false;
		}
	}
	
	/// <summary>
	/// SetName passes the local client's faction as a and the other player's as b. The same faction
	/// gives ally, AUTOBOT against DECEPTICON gives enemy, and any other faction on either side
	/// falls through to neutral. For example, a=DECEPTICON and b=AUTOBOT returns enemyColor.
	/// </summary>
	Color GetFactionColor(Faction a, Faction b)
	{
		if (a == Faction.AUTOBOT)
		{
			if (b == Faction.AUTOBOT)
			{
				return allyColor;
			}
			if (b == Faction.DECEPTICON)
			{
				return enemyColor;
			}
		}
		
		if (a == Faction.DECEPTICON)
		{
			if (b == Faction.AUTOBOT)
			{
				return enemyColor;
			}
			if (b == Faction.DECEPTICON)
			{
				return allyColor;
			}
		}
		
		return neutralColor;
	}
	
	/// <summary>
	/// Uses the same faction table as GetFactionColor but returns the outline colours.
	/// </summary>
	Color GetFactionOutlineColor(Faction a, Faction b)
	{
		if (a == Faction.AUTOBOT)
		{
			if (b == Faction.AUTOBOT)
			{
				return allyOutlineColor;
			}
			if (b == Faction.DECEPTICON)
			{
				return enemyOutlineColor;
			}
		}
		
		if (a == Faction.DECEPTICON)
		{
			if (b == Faction.AUTOBOT)
			{
				return enemyOutlineColor;
			}
			if (b == Faction.DECEPTICON)
			{
				return allyOutlineColor;
			}
		}
		
		return neutralOutlineColor;
	}
	
	void Start()
	{
		// Sets x and y to fontSize; the Vector2 converts to a Vector3 with z set to 0.
		transform.localScale = new Vector2(fontSize, fontSize);
		
		namePlateLabel = GetComponent (typeof(UILabel)) as UILabel;
		playerFaction = IGameUI.GetFactionClient ();
		groupingUser = IGameUI.GetGroupingUser ();
		
		if (proxyObject)
		{
			// The state component is searched for in the proxy object's parents, and the player
			// proxy on the proxy object itself.
			networkUserStateComponent = proxyObject.GetComponentInParents<NetworkUserProxyState>(true);
			netPlayerProxy = proxyObject.GetComponent<NetPlayerProxy>();
		}
		
		// Non-founders lose the founder icon here. Founders get their icon from CheckFounder
		// during Update.
		if (networkUserStateComponent) {
			var founder = networkUserStateComponent.Account.founderLevel;
			if (founder == FounderLevel.NONE) {
				founderIcon.gameObject.SetActive(false);
				modIcon.gameObject.SetActive(networkUserStateComponent.Character.isAdmin);
			}
		}
		
		SetName();
	}
	
	void CheckFounder()
	{
		// When the hook reports true, all of the built-in founder handling below is skipped.
		if (Hooks.NameplateFounder(this)) {
			return;
		}
		
		// While the player is unspawned, lastFounderLvl is reset so the icon is rebuilt once the
		// player spawns.
		if (netPlayerProxy && !netPlayerProxy.HasPlayerSpawnedIntoMap()) {
			founderIcon.gameObject.SetActive(false);
			lastFounderLvl = FounderLevel.NONE;
			return;
		}
		
		if (networkUserStateComponent) {
			var founder = networkUserStateComponent.Account.founderLevel;
			// The icon is rebuilt only when the founder level has changed since the last call.
			if (founder == lastFounderLvl) {
				return;
			}
			if (founder == FounderLevel.NONE) {
				founderIcon.gameObject.SetActive(false);
				modIcon.gameObject.SetActive(networkUserStateComponent.Character.isAdmin);
			} else {
				// The sprite name is a faction prefix plus a tier suffix; for example, DECEPTICON
				// with GOLD gives Founders_D_Gold. A faction other than these two leaves only the
				// tier suffix.
				var sprite = string.Empty;
				if (networkUserStateComponent.Character.faction == Faction.AUTOBOT) {
					sprite = "Founders_A_";
				} else if (networkUserStateComponent.Character.faction == Faction.DECEPTICON) {
					sprite = "Founders_D_";
				}
				switch (founder) {
					case FounderLevel.BRONZE:   sprite += "Bronze"; break;
					case FounderLevel.SILVER:   sprite += "Silver"; break;
					case FounderLevel.GOLD:     sprite += "Gold"; break;
					case FounderLevel.PLATINUM: sprite += "Plat"; break;
				}
				founderIcon.spriteName = sprite;
				founderIcon.gameObject.SetActive(true);
				modIcon.gameObject.SetActive(false);
			}
			lastFounderLvl = founder;
		}
	}
	
	/// <summary>
	/// Returns true only when the proxy and name provider are set and the local grouping user is in
	/// a group containing this player's normalised name.
	/// </summary>
	bool CheckGroup()
	{
		if (!proxyObject)
		{
			return false;
		}
		
		if (!displayNameProvider)
		{
			return false;
		}
		
		if (groupingUser)
		{
			if (groupingUser.InGroup)
			{
				if (groupingUser.IsInGroupWith(displayNameProvider.displayName.DisplayNameNormalised))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	void Update()
	{
		// CheckGroup must run before SetName, which reads isGrouped.
		isGrouped = CheckGroup();
		
		CheckFounder();
		SetName();
	}
}
