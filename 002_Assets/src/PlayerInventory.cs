/*
 * Exposes the local owner's inventory, held on its NetworkUserClientState, as one item array per
 * category, and answers count, ownership and newly-acquired questions by scanning those arrays.
 * Every lookup starts again from the owner network user and its client state, and gives null, 0 or
 * false when either is missing. Integer uids are routed to a category by IsUidInSection checks in
 * a fixed order: bot, tint, skin, booster, collectible, consumable, power core. Using an item or
 * marking it as newly acquired is not applied to the local arrays; it is sent as an RPC to the
 * server.
 */
#pragma warning disable 414,649
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

using WelreLia;

// -----------------------------------------------------------------------------
/// Inventory helpers.
// -----------------------------------------------------------------------------
public class PlayerInventory
{
	public PlayerInventory() { }

	/// <summary>
	/// Maps a category type to its array by exact type match; any type not listed here gets null,
	/// which Group passes on.
	/// </summary>
	private static InventoryItem[] ItemGroup(Type aType)
	{
		if (aType == typeof(Bot)) return BotGroup();
		if (aType == typeof(Tint)) return TintGroup();
		if (aType == typeof(Skin)) return SkinGroup();
		if (aType == typeof(Booster)) return BoosterGroup();
		if (aType == typeof(Collectible)) return CollectibleGroup();
		if (aType == typeof(Consumable)) return ConsumableGroup();
		// The namespace is required here because, inside this class, the bare name PowerCores
		// refers to the static method of that name.
		if (aType == typeof(WelreLia.PowerCores)) return PowerCoresGroup();
		return null;
	}

	/// <summary>
	/// Each group helper below repeats one lookup for its category: null when the owner user or its
	/// client state is missing, otherwise that category's array from the character inventory, which
	/// may itself be null.
	/// </summary>
	static InventoryItem[] TintGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.tints;
			}
		}

		return null;
	}

	static InventoryItem[] BotGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.bots;
			}
		}

		return null;
	}

	static InventoryItem[] SkinGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.skins;
			}
		}

		return null;
	}

	static InventoryItem[] BoosterGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.boosters;
			}
		}

		return null;
	}

	static InventoryItem[] CollectibleGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.collectibles;
			}
		}

		return null;
	}

	static InventoryItem[] ConsumableGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.consumables;
			}
		}

		return null;
	}

	static InventoryItem[] PowerCoresGroup()
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				return state_.Character.inventory.powerCores;
			}
		}

		return null;
	}

	/// <summary>
	/// Linear search for the first entry with this uid; a null array or a missing uid both count as
	/// 0. Example: items [{uid 5, count 2}] give 2 for uid 5 and 0 for uid 7.
	/// </summary>
	static int Count(InventoryItem[] aItems, int aItemUid)
	{
		if (aItems == null) return 0;
		var item = Array.Find(aItems, (item_) => item_.uid == aItemUid);
		return item != null ? item.count : 0;
	}

	/// Count how many of a given Uid the player owns.
	/// About performance: This is O(n) where n is # of that type of item the player owns.
	public static int ItemCount(int aUid)
	{
		// The first section that contains the uid decides the category. Tints call Count directly;
		// the other categories go through their typed counters, which cast the enum back to int
		// and end in the same Count.
		if (aUid.IsUidInSection<WelreLia.Bot>())
			return BotCount((WelreLia.Bot)aUid);

		if (aUid.IsUidInSection<WelreLia.Tint>())
			return Count(TintGroup(), aUid);

		if (aUid.IsUidInSection<WelreLia.Skin>())
			return SkinCount((WelreLia.Skin)aUid);

		if (aUid.IsUidInSection<WelreLia.Booster>())
			return BoosterCount((WelreLia.Booster)aUid);

		if (aUid.IsUidInSection<WelreLia.Collectible>())
			return CollectibleCount((WelreLia.Collectible)aUid);

		if (aUid.IsUidInSection<WelreLia.Consumable>())
			return ConsumableCount((WelreLia.Consumable)aUid);

		if (aUid.IsUidInSection<WelreLia.PowerCores>())
			return PowerCoreCount((WelreLia.PowerCores)aUid);

		// A uid that lies in no section counts as none owned.
		return 0;
	}

	/// Check if player has at least one of a given item UID
	public static bool HasItem(int aUid)
	{
		// Any nonzero count is treated as owned.
		return ItemCount(aUid) != 0;
	}

	/// Easily access the item group by type
	public static ReadOnlyCollection<InventoryItem> Group(Type aType)
	{
		// Read-only view over the category array: callers cannot replace entries through it, and
		// it reflects later changes to that same array.
		var arr = ItemGroup(aType);
		return arr != null ? Array.AsReadOnly(arr) : null;
	}

	/// Use the generic item. Type isn't important hence the suffix.
	public static void UseItem(int aUid, int aSlot)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// Only requests the use: the server receives uid and slot, and the local inventory
				// is not touched here. With no owner user or client state, nothing is sent.
				state_.networkView.VRPC("UseItem", 0, uLink.RPCMode.Server, aUid, aSlot);
			}
		}
	}

	public static void MarkNewlyAcquired(int aUid, bool aValue)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// The uid's section picks which server RPC is called; a uid in no section sends
				// nothing.
				if (aUid.IsUidInSection<WelreLia.Bot>()) state_.networkView.VRPC("MarkBotNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.Tint>()) state_.networkView.VRPC("MarkTintNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.Skin>()) state_.networkView.VRPC("MarkSkinNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.Booster>()) state_.networkView.VRPC("MarkBoosterNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.Collectible>()) state_.networkView.VRPC("MarkCollectibleNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.Consumable>()) state_.networkView.VRPC("MarkConsumableNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
				else if (aUid.IsUidInSection<WelreLia.PowerCores>()) state_.networkView.VRPC("MarkPowerCoreNewlyAcquired", 0, uLink.RPCMode.Server, aUid, aValue);
			}
		}
	}

	/// Check if an item is marked as newly acquired.
	public static bool IsNewlyAcquired(int aUid) {
		var itemUid = aUid;
		// Zero and negative uids are rejected before any section check.
		if (itemUid <= 0) {
			return false;
		}
		else {
			// Each branch finds the first item with this uid in its category array and returns
			// that item's flag; a null array or no match falls through to false.
			if (itemUid.IsUidInSection<WelreLia.Bot>()) {
				var grp = BotGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.Tint>()) {
				var grp = TintGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.Skin>()) {
				var grp = SkinGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.Booster>()) {
				var grp = BoosterGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.Collectible>()) {
				var grp = CollectibleGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.Consumable>()) {
				var grp = ConsumableGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}
			else if (itemUid.IsUidInSection<WelreLia.PowerCores>()) {
				var grp = PowerCoresGroup();
				if (grp != null) {
					var itm = grp.Where( e => e.uid == itemUid ).FirstOrDefault();
					if (itm != null) return itm.isNewlyAcquired;
				}
			}

			return false;
		}
	}

	/// How many Exos does this user own?
	public static int BotCount(WelreLia.Bot aItem)
	{
		// Casting the enum to int lets it be matched against the integer uids stored on each item.
		return Count(BotGroup(), (int)aItem);
	}

	/// Does this player have an Exo-suit unlocked?
	public static bool HasBot(WelreLia.Bot aItem)
	{
		// Nonzero means owned, the same rule HasItem uses.
		return BotCount(aItem) != 0;
	}

	/// Return the collection of exo-suits
	public static ReadOnlyCollection<InventoryItem> Bots()
	{
		// Gives the same result as Group(typeof(Bot)): null when the owner, its state or the array
		// is missing.
		var items = BotGroup();
		return items != null ? Array.AsReadOnly(items) : null;
	}

	/// How many Skins this this user owns?
	public static int SkinCount(WelreLia.Skin aItem)
	{
		return Count(SkinGroup(), (int)aItem);
	}

	/// Check for Skin ownership
	public static bool HasSkin(WelreLia.Skin aItem)
	{
		return SkinCount(aItem) != 0;
	}

	/// Returns a list of skins your character owns (uid, count, slot)
	public static ReadOnlyCollection<InventoryItem> Skins()
	{
		// Repeats the group lookup inline instead of calling SkinGroup; the result matches
		// Group(typeof(Skin)), including null when the array is null.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.skins;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}

		return null;
	}

	public static ReadOnlyCollection<InventoryItem> Tints()
	{
		// Same inline lookup and null rules as Skins, for the tint array.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.tints;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}

		return null;
	}

	/// How many Boosters does this user own?
	public static int BoosterCount(WelreLia.Booster aItem) {
		// Same Count rule as the other categories, applied to the booster array.
		return Count(BoosterGroup(), (int)aItem);
	}

	/// Return whether the user owns at least one of an item type
	public static bool HasBooster(WelreLia.Booster aItem) {
		return BoosterCount(aItem) != 0;
	}

	/// Returns a list of boosters your character owns (uid, count, slot)
	public static ReadOnlyCollection<InventoryItem> Boosters()
	{
		// Same inline lookup and null rules as Skins, for the booster array.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.boosters;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}
		return null;
	}

	/// Send Command To Use An Item
	public static void UseBooster(int aUid, int aSlot)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// Like UseItem, but calls the booster-specific server RPC with the same uid and
				// slot arguments.
				state_.networkView.VRPC("UseBooster", 0, uLink.RPCMode.Server, aUid, aSlot);
			}
		}
	}

	/// How many Collectibles does this user own?
	public static int CollectibleCount(WelreLia.Collectible aItem)
	{
		// Zero when the owner, the collectible array or the uid is missing.
		return Count(CollectibleGroup(), (int)aItem);
	}

	/// Return whether the user owns at least one of an item type
	public static bool HasCollectible(WelreLia.Collectible aItem)
	{
		return CollectibleCount(aItem) != 0;
	}

	/// Returns a list of _collectibles_ your character owns (uid, count, slot)
	public static ReadOnlyCollection<InventoryItem> Collectibles()
	{
		// Same inline lookup and null rules as Skins, for collectibles.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.collectibles;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}

		return null;
	}

	/// Send Command To Use An Item
	public static void UseCollectible(int aUid, int aSlot)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// Like UseItem, but targets the collectible-specific server RPC; nothing is sent
				// without an owner user and client state.
				state_.networkView.VRPC("UseCollectible", 0, uLink.RPCMode.Server, aUid, aSlot);
			}
		}
	}

	/// How many Consumables does this user own?
	public static int ConsumableCount(WelreLia.Consumable aItem)
	{
		// Zero when the owner, the consumable array or the uid is missing.
		return Count(ConsumableGroup(), (int)aItem);
	}

	/// Return whether the user owns at least one of an item type
	public static bool HasConsumable(WelreLia.Consumable aItem)
	{
		return ConsumableCount(aItem) != 0;
	}

	/// Returns a list of _consumables_ your character owns (uid, count, slot)
	public static ReadOnlyCollection<InventoryItem> Consumables()
	{
		// Same inline lookup and null rules as Skins, for consumables.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.consumables;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}

		return null;
	}

	/// Send Command To Use An Item
	public static void UseConsumable(int aUid, int aSlot)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// Like UseItem, but targets the consumable-specific server RPC; nothing is sent
				// without an owner user and client state.
				state_.networkView.VRPC("UseConsumable", 0, uLink.RPCMode.Server, aUid, aSlot);
			}
		}
	}

	/// How many Power Cores does this user own?
	public static int PowerCoreCount(WelreLia.PowerCores aItem)
	{
		// Zero when the owner, the power core array or the uid is missing.
		return Count(PowerCoresGroup(), (int)aItem);
	}

	/// Return whether the user owns at least one of an item type
	public static bool HasPowerCore(WelreLia.PowerCores aItem)
	{
		return PowerCoreCount(aItem) != 0;
	}

	/// Returns a list of _power cores_ your character owns (uid, count, slot)
	public static ReadOnlyCollection<InventoryItem> PowerCores()
	{
		// Same inline lookup and null rules as Skins, for power cores.
		var localClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (localClient) {
			var state_ = localClient.GetComponent<NetworkUserClientState>();
			if (state_) {
				var items = state_.Character.inventory.powerCores;
				if (items != null) {
					return Array.AsReadOnly(items);
				}
			}
		}

		return null;
	}

	/// Send Command To Use An Item
	public static void UsePowerCore(int aUid, int aSlot)
	{
		var user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user) {
			var state_ = user.GetComponent<NetworkUserClientState>();
			if (state_) {
				// Like UseItem, but targets the power-core-specific server RPC; nothing is sent
				// without an owner user and client state.
				state_.networkView.VRPC("UsePowerCore", 0, uLink.RPCMode.Server, aUid, aSlot);
			}
		}
	}
}
