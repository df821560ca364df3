using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The hangar's screens of the signed-in client: garage, loadout, laboratory and energon donation.
public class HangarTests
{
    static int Sent(string rpc)
    {
        EngineHost.RunUntil(() => false, 0.3);
        return TestGame.Game.ReceivedRpcs.Count(r => r.name == rpc);
    }

    // Donation screen (UIDonateEnergon): the sliders' shares of the raw and refined energon the server gives,
    // rounded down, reach the server as DonateEnergonRPC.
    [Fact]
    public void TheDonationSendsTheSliderSharesOfTheEnergon()
    {
        Assert.NotNull(TestGame.User);
        int raw = TestGame.Character.EnergonMainStore, refined = TestGame.Character.RefinedEnergonStore;
        TestGame.SyncCharacter(c => { c.EnergonMainStore = 1001; c.RefinedEnergonStore = 200; });
        GameObject screen = new GameObject("UIDonateEnergon");
        screen.SetActive(false);
        screen.AddComponent<UIDonateEnergon>().category = "DonateEnergon";
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            screen.SendMessage("OnSliderChange_Raw", 0.25f);
            screen.SendMessage("OnSliderChange_Refined", 0.5f);
            screen.SendMessage("OnDonateClicked");
            GameServer.ReceivedRpc donation = TestGame.ReceivedRpc("DonateEnergonRPC");
            Assert.Equal(new object[] { 250, 100 }, donation.args);
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            TestGame.SyncCharacter(c => { c.EnergonMainStore = raw; c.RefinedEnergonStore = refined; });
        }
    }

    // Laboratory (UILaboratory, HangarManagerClient.AddCraftingJob): crafting the selected item is refused while the
    // inventory lacks the recipe's items, and reaches the server as CraftItemRPC with the recipe's batch once it has them.
    [Fact]
    public void CraftingNeedsTheRecipesItemsAndThenReachesTheServer()
    {
        Assert.NotNull(TestGame.User);
        const int ingredient = (int)WelreLia.Consumable.Test001;
        ConsumableData craftable = Consumable(WelreLia.Consumable.AoEDisorient_all_utility_short_bot,
            new RecipeItem { m_uid = ingredient, m_count = 2 }, new RecipeItem { m_uid = 808583173, m_count = 3 });
        GameObject items = Items(craftable);
        GameObject screen = new GameObject("UILaboratory");
        screen.SetActive(false);
        UILaboratory laboratory = screen.AddComponent<UILaboratory>();
        laboratory.category = "Laboratory";
        UIToggle tab = new GameObject("ConsumablesTab").AddComponent<UIToggle>();
        tab.transform.parent = screen.transform;
        tab.onChange.Add(new EventDelegate(laboratory, "OnTabClicked"));
        object tabCategory = Serialized(typeof(UILaboratory), "TabCategory", ("tabButton", tab.gameObject), ("uidCategory", "Consumable"), ("type", ConsumableData.ConsumableType.Consumable));
        object mtxCategory = Serialized(typeof(UILaboratory), "MTXCategory", ("mtxCategory", "crafting"), ("tabCategories", Array(tabCategory)));
        typeof(UILaboratory).GetField("m_mtxCategories", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(laboratory, Array(mtxCategory));
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            tab.SendMessage("OnClick");
            int crafts = Sent("CraftItemRPC");
            laboratory.OnCraftSelectedItemClicked();
            Assert.Equal(crafts, Sent("CraftItemRPC"));

            TestGame.SyncCharacter(c => c.inventory.consumables = new[] { new InventoryItem { uid = ingredient, count = 2 } });
            laboratory.OnCraftSelectedItemClicked();
            GameServer.ReceivedRpc craft = TestGame.ReceivedRpc("CraftItemRPC");
            Assert.Equal(crafts + 1, Sent("CraftItemRPC"));
            Assert.Equal(new object[] { craftable.m_uid, 3 }, craft.args);
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            RemoveItems(items);
            TestGame.SyncCharacter(c => c.inventory.consumables = new InventoryItem[0]);
        }
    }

    static ConsumableData Consumable(WelreLia.Consumable uid, params RecipeItem[] recipe)
    {
        ConsumableData item = ScriptableObject.CreateInstance<ConsumableData>();
        item.m_uid = (int)uid;
        item.type = ConsumableData.ConsumableType.Consumable;
        item.recipe = recipe;
        return item;
    }

    /// <summary>The client scene's item database (ItemDatabaseComponent) holding these items, loaded by path.</summary>
    static GameObject Items(params ScriptableObject[] items)
    {
        SharedDatabase.SetValue(null, null);
        GameItemDatabase database = ScriptableObject.CreateInstance<GameItemDatabase>();
        database.saveList = new List<GameItemDatabase.SaveItem>();
        foreach (ScriptableObject item in items)
        {
            int uid = ((Cko)item).GetItemUID();
            EngineHost.Assets["Items/" + uid] = item;
            database.saveList.Add(new GameItemDatabase.SaveItem("Items/" + uid, uid, null));
        }
        GameObject holder = new GameObject("ItemDatabase");
        holder.SetActive(false);
        holder.AddComponent<ItemDatabaseComponent>().itemDatabase = database;
        holder.SetActive(true);
        return holder;
    }

    static void RemoveItems(GameObject holder)
    {
        foreach (GameItemDatabase.SaveItem item in holder.GetComponent<ItemDatabaseComponent>().itemDatabase.saveList)
            EngineHost.Assets.Remove(item.m_itemPath);
        SharedDatabase.SetValue(null, null);
        HangarLogicHandler.FlushCachedBots();
        UnityEngine.Object.Destroy(holder);
    }

    static readonly FieldInfo SharedDatabase = typeof(GameItemDatabase).GetField("s_gameItemDatabase", BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>A screen's serialized private settings object, as the scene holds it.</summary>
    static object Serialized(Type screen, string type, params (string name, object value)[] fields)
    {
        object made = Activator.CreateInstance(screen.GetNestedType(type, BindingFlags.NonPublic));
        foreach ((string name, object value) in fields)
            made.GetType().GetField(name).SetValue(made, value);
        return made;
    }

    static Array Array(object element)
    {
        Array array = System.Array.CreateInstance(element.GetType(), 1);
        array.SetValue(element, 0);
        return array;
    }
}
