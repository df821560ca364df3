/*
 * Answers equipment questions about the local owner's loadout for one bot. Each public helper
 * calls GetLoadOut afresh, which walks the client state's loadout array. Each falls back to false,
 * null or a fixed value when there is no owner user, no client state or no matching loadout.
 */
#pragma warning disable 414,649
using System.Linq;
using UnityEngine;

using WelreLia;

// -----------------------------------------------------------------------------
/// Loadout Helpers
// -----------------------------------------------------------------------------
public class LoadoutHelper
{
	public LoadoutHelper() { }

	public static LoadOut GetLoadOut(WelreLia.Bot aUid)
	{
		// Null when the owner user or its NetworkUserClientState is missing, or when no loadout
		// has this uid; with duplicate uids the first match wins.
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				var loadouts = state_.Character.inventory.loadOut;
				foreach (var loadOut in loadouts) {
					if (loadOut.uid == aUid) {
						return loadOut;
					}
				}
			}
		}

		return null;
	}

	public static bool IsEquipped(WelreLia.Bot aUid, WelreLia.Skin aSkin)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.skin == aSkin : false;
	}

	/// <summary>
	/// The enum types carry their namespace because this class's own methods Skin, Tint and
	/// PowerCores share their names.
	/// </summary>
	public static WelreLia.Skin Skin(WelreLia.Bot aUid)
	{
		var loadOut = GetLoadOut(aUid);
		// Without a loadout this returns the Skin value cast from -1, while Tint below returns
		// default, the zero value.
		return loadOut != null ? loadOut.skin : (WelreLia.Skin)(-1);
	}

	public static bool IsEquipped(WelreLia.Bot aUid, WelreLia.Tint aTint)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.tint == aTint : false;
	}

	public static WelreLia.Tint Tint(WelreLia.Bot aUid)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.tint : default(WelreLia.Tint);
	}

	public static bool IsEquipped(WelreLia.Bot aUid, WelreLia.Consumable aConsumable)
	{
		var loadOut = GetLoadOut(aUid);
		// The array is null-checked before Contains, so a loadout without consumables counts as
		// not equipped.
		return loadOut != null && loadOut.consumables != null ? loadOut.consumables.Contains(aConsumable) : false;
	}

	public static WelreLia.Consumable[] Consumables(WelreLia.Bot aUid)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.consumables : null;
	}

	public static bool IsEquipped(WelreLia.Bot aUid, WelreLia.Shield aShield)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null && loadOut.shields != null ? loadOut.shields.Contains(aShield) : false;
	}

	public static WelreLia.Shield[] Shields(WelreLia.Bot aUid)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.shields : null;
	}

	public static bool IsEquipped(WelreLia.Bot aUid, WelreLia.PowerCores aPowerCore)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null && loadOut.powerCores != null ? loadOut.powerCores.Contains(aPowerCore) : false;
	}

	public static WelreLia.PowerCores[] PowerCores(WelreLia.Bot aUid)
	{
		var loadOut = GetLoadOut(aUid);
		return loadOut != null ? loadOut.powerCores : null;
	}
}
