/*
 * Drives the hangar screens of the signed-in client through their message handlers, then checks
 * what reaches the server or the interface data store. Each screen test builds its screen on an
 * inactive GameObject and sets its private serialized settings by reflection through Serialized
 * and Array. Only then does it activate the screen, so Unity's Awake and OnEnable see those
 * settings. Items swaps a test item database into GameItemDatabase's static field and registers
 * each item as an asset, and RemoveItems must follow in the same test to put the saved database
 * back. Character fields a test changes through TestGame.SyncCharacter are reset in its finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The hangar's screens of the signed-in client: garage, loadout, laboratory and energon donation.
public class HangarTests
{
    // Donation screen (UIDonateEnergon): the sliders' shares of the raw and refined energon the server gives,
    // rounded down, reach the server as DonateEnergonRPC.
    [Fact]
    public void TheDonationSendsTheSliderSharesOfTheEnergon()
    {
        // The screens read the signed-in client's character, so the test stops here without one.
        Assert.NotNull(TestGame.User);
        // The stores are saved so the finally block can give them back after the test forces 1001
        // and 200.
        int raw = TestGame.Character.EnergonMainStore, refined = TestGame.Character.RefinedEnergonStore;
        // Worked numbers for the assertion: 1001 × 0.25 = 250.25, rounded down to 250 raw; 200 ×
        // 0.5 = 100 refined. Because 1001 is not a multiple of four, the rounding down is actually
        // exercised.
        TestGame.SyncCharacter(c => { c.EnergonMainStore = 1001; c.RefinedEnergonStore = 200; });
        GameObject screen = new GameObject("UIDonateEnergon");
        // The object is made inactive before AddComponent, so the component's Awake and OnEnable
        // wait until category is set and the screen is activated.
        screen.SetActive(false);
        screen.AddComponent<UIDonateEnergon>().category = "DonateEnergon";
        try
        {
            screen.SetActive(true);
            // The condition never holds, so the engine runs for the whole 0.3 limit and the
            // screen's start-up finishes before the sliders move.
            EngineHost.RunUntil(() => false, 0.3);
            // Snapshot of the RPCs received so far; SentSince looks only at what arrives after it.
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            screen.SendMessage("OnSliderChange_Raw", 0.25f);
            screen.SendMessage("OnSliderChange_Refined", 0.5f);
            screen.SendMessage("OnDonateClicked");
            Assert.Equal(new object[] { 250, 100 }, TestGame.SentSince(before, "DonateEnergonRPC")?.args);
        }
        finally
        {
            // Unity defers Destroy to the end of the frame; the character's stores are restored
            // whatever the assertion did.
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
        // The recipe asks for two of the ingredient and three of a second uid; later the inventory
        // is given only the two of the first.
        ConsumableData craftable = Consumable(WelreLia.Consumable.AoEDisorient_all_utility_short_bot,
            new RecipeItem { m_uid = ingredient, m_count = 2 }, new RecipeItem { m_uid = 808583173, m_count = 3 });
        // The craftable is registered in a test database; RemoveItems in the finally block
        // restores the scene's database.
        GameObject items = Items(craftable);
        GameObject screen = new GameObject("UILaboratory");
        screen.SetActive(false);
        UILaboratory laboratory = screen.AddComponent<UILaboratory>();
        laboratory.category = "Laboratory";
        UIToggle tab = new GameObject("ConsumablesTab").AddComponent<UIToggle>();
        tab.transform.parent = screen.transform;
        tab.onChange.Add(new EventDelegate(laboratory, "OnTabClicked"));
        // TabCategory and MTXCategory are private nested types; this tab ties the Consumable uid
        // category and type to the toggle whose onChange calls OnTabClicked.
        object tabCategory = Serialized(typeof(UILaboratory), "TabCategory", ("tabButton", tab.gameObject), ("uidCategory", "Consumable"), ("type", ConsumableData.ConsumableType.Consumable));
        object mtxCategory = Serialized(typeof(UILaboratory), "MTXCategory", ("mtxCategory", "crafting"), ("tabCategories", Array(tabCategory)));
        // m_mtxCategories is private, so reflection sets it while the screen is still inactive.
        typeof(UILaboratory).GetField("m_mtxCategories", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(laboratory, Array(mtxCategory));
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            tab.SendMessage("OnClick");
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            laboratory.OnCraftSelectedItemClicked();
            // With no consumables in the inventory, SentSince, given the extra 0.5 argument, has
            // to come back null.
            Assert.Null(TestGame.SentSince(before, "CraftItemRPC", 0.5));

            // The same before snapshot is kept, so only a CraftItemRPC sent after the refused
            // click can match now.
            TestGame.SyncCharacter(c => c.inventory.consumables = new[] { new InventoryItem { uid = ingredient, count = 2 } });
            laboratory.OnCraftSelectedItemClicked();
            // The expected arguments are the crafted item's uid and 3.
            Assert.Equal(new object[] { craftable.m_uid, 3 }, TestGame.SentSince(before, "CraftItemRPC")?.args);
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            // One frame lets the deferred destroy of the screen finish before its items are
            // unregistered.
            EngineHost.Frame();
            RemoveItems(items);
            // Consumables are reset to null rather than to a saved value.
            TestGame.SyncCharacter(c => c.inventory.consumables = null);
        }
    }

    // Garage (UIGarage): a founder bot's purchase opens the founders page; deploying the selected bot from the
    // entry-point base (the signed-in client's map) sends ChangeMapRequest for it and the destination game mode.
    [Fact]
    public void TheGarageDeploysTheSelectedBotAndSendsFoundersToTheirPage()
    {
        Assert.NotNull(TestGame.User);
        // A022 is an ordinary bot and A014 a founder bot. In the steps below, GarageBot1 is the
        // founder and GarageBot0 is A022, whose name the ChangeMapRequest carries.
        GameObject items = Items(Bot(WelreLia.Bot.A022, false), Bot(WelreLia.Bot.A014, true));
        TestGame.SyncCharacter(c =>
        {
            // Commander level 1 with lastKnownLevelUp matching it, and an inventory with no bots
            // or tints.
            c.CharacterProgressionInfo = new Game.Progression.SaveData.SaveDataProgression { CommanderProgressionInfo = new Game.Progression.SaveData.SaveDataProgressionInfo { CurrentLevel = 1 } };
            c.lastKnownLevelUp = 1;
            c.inventory.tints = c.inventory.bots = new InventoryItem[0];
        });
        UIGarage garage = Garage();
        GameObject screen = garage.gameObject;
        // The game modes' rulesets and the map's game mode manager, set up for the map the client is on.
        List<GameModeImpl> ruled = TestGame.GiveRulesets((mode, ruleset) =>
        {
            // Only the TDM mode's ruleset is made competitive; the same mode name is the
            // destination set below and expected in ChangeMapRequest.
            if (mode.name == "Arena_Pullen_PowerPlant_TDM") ruleset._matchmakingType = MatchmakingType.COMPETITIVE_PvP;
        });
        GameModeManagerClient manager = new GameObject("GameModeManager").AddComponent<GameModeManagerClient>();
        try
        {
            // The manager is put in the loading-game-mode state before the garage opens.
            manager.ClientStateChanged(ClientApplication.ClientState.LOADING_GAME_MODE);
            screen.SetActive(true);
            Shown("UIGarage", true);
            EngineHost.RunUntil(() => false, 0.3);
            garage.SendMessage("OnBotSelected", TestGame.Child(screen, "GarageBot1"));
            // Counting the opened URLs lets the test require exactly one more after the purchase.
            int opened = EngineHost.OpenedUrls.Count;
            garage.SendMessage("OnPurchaseClick");
            Assert.Equal(opened + 1, EngineHost.OpenedUrls.Count);
            Assert.Contains("founders-pack", EngineHost.OpenedUrls.Last());

            garage.SendMessage("OnBotSelected", TestGame.Child(screen, "GarageBot0"));
            garage.SetDestinationGameMode("Arena_Pullen_PowerPlant_TDM");
            // The snapshot is taken after the founder purchase, so only the deploy's RPCs are
            // searched.
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            garage.DeployTheBot();
            Assert.Equal(new object[] { "A022", false, new[] { "Arena_Pullen_PowerPlant_TDM" }, true }, TestGame.SentSince(before, "ChangeMapRequest")?.args);
        }
        finally
        {
            Shown("UIGarage", false);
            UnityEngine.Object.Destroy(screen);
            EngineHost.Frame();
            RemoveItems(items);
            TestGame.SyncCharacter(c => { c.CharacterProgressionInfo = null; c.lastKnownLevelUp = 0; c.inventory.tints = c.inventory.bots = null; });
            UnityEngine.Object.Destroy(manager.gameObject);
            // The singletons' private static instance fields are cleared so a later test does not
            // find the destroyed manager.
            foreach (Type type in new[] { typeof(GameModeManager), typeof(GameModeManagerClient) })
                type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // TakeRulesets receives the modes GiveRulesets set up.
            TestGame.TakeRulesets(ruled);
        }
    }

    // Status (UIStatus): accelerating the repair reaches the server as RepairBotWithEnergonRPC with the percent the
    // acceleration slider was moved to (slider 1 is none, slider 0.25 asks for 75).
    [Fact]
    public void TheStatusAccelerationSendsTheSliderPercent()
    {
        Assert.NotNull(TestGame.User);
        GameObject screen = new GameObject("UIStatus");
        screen.SetActive(false);
        screen.AddComponent<UIStatus>().category = "Status";
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            screen.SendMessage("OnSliderChange", 0.25f);
            screen.SendMessage("OnAccelerateClicked");
            // Only the second argument is checked: (1 − 0.25) × 100 = 75.
            Assert.Equal(75, TestGame.SentSince(before, "RepairBotWithEnergonRPC")?.args[1]);
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// Builds a bot prefab on an inactive GameObject so BotData does not wake before its fields are
    /// set. Its four equipment slots stay null entries, and the uid's text serves as both the
    /// object name and m_NumericName.
    /// </summary>
    static BotData Bot(WelreLia.Bot uid, bool founder)
    {
        GameObject prefab = new GameObject(uid.ToString());
        prefab.SetActive(false);
        BotData bot = prefab.AddComponent<BotData>();
        bot.m_uid = uid;
        bot.m_NumericName = uid.ToString();
        bot.m_BotFaction = Faction.AUTOBOT;
        bot.m_IsFounderBot = founder;
        bot.m_EquipmentData = new EquipmentData[4];
        return bot;
    }

    // Loadout (UILoadout): an item of the open tab dropped on a slot reaches the server as EquipItemRPC, for the bot
    // selected in the garage and the item the tab lists.
    [Fact]
    public void EquippingALoadoutItemReachesTheServer()
    {
        Assert.NotNull(TestGame.User);
        ConsumableData consumable = Consumable(WelreLia.Consumable.AoEDmg_all_offensive_short_bot);
        GameObject items = Items(consumable);
        GameObject screen = new GameObject("UILoadout");
        screen.SetActive(false);
        UILoadout loadout = screen.AddComponent<UILoadout>();
        loadout.category = "Loadout";
        GameObject tab = new GameObject("ConsumablesTab"), item = new GameObject("LoadoutItem0");
        // LoadoutItem0 is the dragged item and ItemSlot0 the drag-drop surface it lands on; all
        // three objects are parented under the screen.
        TUUIDragDropSurface slot = new GameObject("ItemSlot0").AddComponent<TUUIDragDropSurface>();
        tab.transform.parent = item.transform.parent = slot.transform.parent = screen.transform;
        object tabCategory = Serialized(typeof(UILoadout), "TabCategory", ("tabButton", tab), ("uidCategory", "Consumable"), ("type", ConsumableData.ConsumableType.Consumable));
        typeof(UILoadout).GetField("m_tabCategories", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loadout, Array(tabCategory));
        // The bot the garage has selected is read from the data store and comes back as the first
        // EquipItemRPC argument. This value is not reset afterwards.
        TUUIDataStore.instance.SetValue("Garage.SelectedBot.UID", WelreLia.Bot.A011);
        try
        {
            screen.SetActive(true);
            Shown("UILoadout", true);
            EngineHost.RunUntil(() => false, 0.3);
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            loadout.SendMessage("OnTabClicked", tab);
            slot.SendMessage("OnDrop", item);
            // The bot's uid as an int, then the consumable's uid.
            Assert.Equal(new object[] { (int)WelreLia.Bot.A011, consumable.m_uid }, TestGame.SentSince(before, "EquipItemRPC")?.args);
        }
        finally
        {
            Shown("UILoadout", false);
            UnityEngine.Object.Destroy(screen);
            EngineHost.Frame();
            // Frame runs before RemoveItems, so the screen is gone before its listed item is.
            RemoveItems(items);
        }
    }

    // Garage equipment range (EquipmentData.GetMaxEffectRange, shown as Parameter.Range): modules that add each
    // other, as the game's data has them, give the largest area among them.
    [Fact]
    public void TheRangeOfModulesThatAddEachOtherIsTheirLargestArea()
    {
        GameObject prefab = new GameObject("Modules");
        prefab.SetActive(false);
        ModuleData shield = TestGame.Child(prefab, "Shield").AddComponent<ModuleData>();
        ModuleData pulse = TestGame.Child(prefab, "Pulse").AddComponent<ModuleData>();
        shield.m_uid = 4201;
        pulse.m_uid = 4202;
        ModuleEffect addPulse = new ModuleEffect { m_EffectName = ModuleEffect.EffectName.Module_Add };
        addPulse.m_ModuleCategoryData.m_ModuleGuid = 4202;
        ModuleEffect addShield = new ModuleEffect { m_EffectName = ModuleEffect.EffectName.Module_Add };
        addShield.m_ModuleCategoryData.m_ModuleGuid = 4201;
        ModuleEffect area = new ModuleEffect { m_Affector = ModuleEffect.Affector.Area };
        area.m_AreaCategoryData.m_Radius = 12f;
        // The shield adds the pulse and the pulse adds the shield back, so the adds form a loop;
        // only the pulse carries the area effect with radius 12.
        shield.m_ModuleEffects.Add(new ModuleEffectGroup { m_Effects = { addPulse } });
        pulse.m_ModuleEffects.Add(new ModuleEffectGroup { m_Effects = { area, addShield } });
        EquipmentData equipment = TestGame.Child(prefab, "Equipment").AddComponent<EquipmentData>();
        // The equipment holds only the shield, so any range has to come through its add.
        equipment.module = shield;
        // Both modules go into the test database under uids 4201 and 4202, the guids the add
        // effects name.
        GameObject items = Items(shield, pulse);
        try
        {
            // "12" shows the pulse's radius was reached through the shield's add, and the loop
            // back to the shield did not stop the lookup.
            Assert.Equal("12", equipment.GetMaxEffectRange());
        }
        finally
        {
            RemoveItems(items);
            UnityEngine.Object.Destroy(prefab);
        }
    }

    // The garage screen, inactive, with its two tabs and its bot camera.
    static UIGarage Garage()
    {
        GameObject screen = new GameObject("UIGarage");
        screen.SetActive(false);
        UIGarage garage = screen.AddComponent<UIGarage>();
        // Two subscreen buttons, for UIOverview and UITuning, each on a fresh GameObject that is
        // parented under the screen below.
        garage.subscreenButtons = new[] { "UIOverview", "UITuning" }.Select(scene => new UIGarage.TUISubscreenButton { sceneName = scene, button = new GameObject(scene + "Tab") }).ToArray();
        garage.botCamera = new GameObject("BotCamera").AddComponent<Camera>();
        garage.botCamera.transform.parent = screen.transform;
        foreach (UIGarage.TUISubscreenButton tab in garage.subscreenButtons) tab.button.transform.parent = screen.transform;
        return garage;
    }

    /// <summary>The interface root's word that a screen is shown or hidden (TUUIConnectorClient sends its events then).</summary>
    static void Shown(string scene, bool visible)
    {
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_SceneVisible(scene, TUUILayer.Menu0, visible), true);
    }

    static ConsumableData Consumable(WelreLia.Consumable uid, params RecipeItem[] recipe)
    {
        // A ScriptableObject, not a component, so RemoveItems only drops its asset entry and does
        // not destroy it.
        ConsumableData item = ScriptableObject.CreateInstance<ConsumableData>();
        item.m_uid = (int)uid;
        item.type = ConsumableData.ConsumableType.Consumable;
        item.recipe = recipe;
        return item;
    }

    /// <summary>The client scene's item database (ItemDatabaseComponent) holding these items, loaded by path.</summary>
    static GameObject Items(params UnityEngine.Object[] items)
    {
        // The current static database is kept in sceneDatabase and then cleared. A second Items
        // call before RemoveItems would overwrite the kept value.
        sceneDatabase = SharedDatabase.GetValue(null);
        SharedDatabase.SetValue(null, null);
        GameItemDatabase database = ScriptableObject.CreateInstance<GameItemDatabase>();
        database.saveList = new List<GameItemDatabase.SaveItem>();
        foreach (UnityEngine.Object item in items)
        {
            // Every item must implement IGameItem; anything else throws InvalidCastException at
            // this cast.
            int uid = ((IGameItem)item).GetItemUID();
            // The same "Items/" + uid path keys both the asset and the database entry, so
            // RemoveItems finds both through m_itemPath.
            EngineHost.Assets["Items/" + uid] = item;
            database.saveList.Add(new GameItemDatabase.SaveItem("Items/" + uid, uid, null));
        }
        GameObject holder = new GameObject("ItemDatabase");
        // The holder is activated only after itemDatabase is set, so ItemDatabaseComponent wakes
        // with the test database.
        holder.SetActive(false);
        holder.AddComponent<ItemDatabaseComponent>().itemDatabase = database;
        holder.SetActive(true);
        return holder;
    }

    static void RemoveItems(GameObject holder)
    {
        foreach (GameItemDatabase.SaveItem item in holder.GetComponent<ItemDatabaseComponent>().itemDatabase.saveList)
        {
            // Items that are components, such as bots and modules, have their whole GameObject
            // destroyed; ScriptableObject items are only unregistered.
            if (EngineHost.Assets[item.m_itemPath] is Component prefab) UnityEngine.Object.Destroy(prefab.gameObject);
            EngineHost.Assets.Remove(item.m_itemPath);
        }
        // Puts back the database Items saved, then flushes the hangar's cached bots.
        SharedDatabase.SetValue(null, sceneDatabase);
        HangarLogicHandler.FlushCachedBots();
        UnityEngine.Object.Destroy(holder);
    }

    /// <summary>
    /// Holds the one database value saved between Items and RemoveItems.
    /// </summary>
    static object sceneDatabase;
    /// <summary>
    /// The private static field that holds the shared item database.
    /// </summary>
    static readonly FieldInfo SharedDatabase = typeof(GameItemDatabase).GetField("s_gameItemDatabase", BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>A screen's serialized private settings object, as the scene holds it.</summary>
    static object Serialized(Type screen, string type, params (string name, object value)[] fields)
    {
        // The nested type is found by name among non-public ones. Each field is looked up with
        // GetField's default public binding, so a missing or private field name makes GetField
        // return null and SetValue throw NullReferenceException.
        object made = Activator.CreateInstance(screen.GetNestedType(type, BindingFlags.NonPublic));
        foreach ((string name, object value) in fields)
            made.GetType().GetField(name).SetValue(made, value);
        return made;
    }

    static Array Array(object element)
    {
        // The array's element type is the element's runtime type, so FieldInfo.SetValue accepts it
        // for a field declared as that nested type's array, where an object[] would be refused.
        Array array = System.Array.CreateInstance(element.GetType(), 1);
        array.SetValue(element, 0);
        return array;
    }

    // Booster popup (UIBoosterPopup): outside the game it lists the boosters the player lacks as well; Equip on one
    // activates nothing and leaves the list usable, so the owned one can be selected next.
    [Fact]
    public void EquippingAnUnownedBoosterLeavesTheListUsable()
    {
        Assert.NotNull(TestGame.User);
        BoosterData owned = ScriptableObject.CreateInstance<BoosterData>(), unowned = ScriptableObject.CreateInstance<BoosterData>();
        owned.m_uid = (int)WelreLia.Booster.RedDmgRcvd_all_defensive_long_commander;
        unowned.m_uid = (int)WelreLia.Booster.IncrDmgDlt_all_offensive_long_commander;
        GameObject items = Items(owned, unowned);
        // Only the first booster is in the inventory, with a count of 1.
        TestGame.SyncCharacter(c => c.inventory.boosters = new[] { new InventoryItem { uid = owned.m_uid, count = 1 } });
        GameObject screen = new GameObject("UIBoosterPopup");
        screen.SetActive(false);
        UIBoosterPopup popup = screen.AddComponent<UIBoosterPopup>();
        popup.category = "Boosters";
        GameObject tab = new GameObject("AllTab"), ownedRow = new GameObject("BoosterItem0"), unownedRow = new GameObject("BoosterItem1");
        tab.transform.parent = ownedRow.transform.parent = unownedRow.transform.parent = screen.transform;
        object tabCategory = Serialized(typeof(UIBoosterPopup), "TabCategory", ("tabButton", tab), ("uidCategory", "Booster"));
        typeof(UIBoosterPopup).GetField("m_tabCategories", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, Array(tabCategory));
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            // The unowned booster still gets a row, the second one, BoosterItem1.
            Assert.Equal(unowned.m_uid, TUUIDataStore.instance.GetValue<int>("Boosters.BoosterItem1.UID"));
            popup.SendMessage("OnLoadoutItemClicked", unownedRow);
            // Equip is pressed while the unowned row is the one clicked.
            popup.OnEquipClicked();
            popup.SendMessage("OnLoadoutItemClicked", ownedRow);
            // The owned row becoming Selected shows the list still answers clicks after that
            // Equip.
            Assert.True(TUUIDataStore.instance.GetValue<bool>("Boosters.BoosterItem0.Selected"));
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            EngineHost.Frame();
            RemoveItems(items);
            TestGame.SyncCharacter(c => c.inventory.boosters = null);
        }
    }

    // Garage (UIGarage.SetBotGridInfo): once the hangar tutorial is complete, a current bot the server names that is
    // not in the faction's list (here a bot the database does not hold) selects the list's first bot on opening.
    [Fact]
    public void TheGarageSelectsTheFirstBotWhenTheCurrentBotIsNotListed()
    {
        Assert.NotNull(TestGame.User);
        GameObject items = Items(Bot(WelreLia.Bot.A022, false), Bot(WelreLia.Bot.A014, false));
        WelreLia.Bot current = TestGame.Character.currentBotId;
        // A011 is not in the test database, which holds only A022 and A014, and the inventory
        // holds no bots.
        TestGame.SyncCharacter(c => { c.currentBotId = WelreLia.Bot.A011; c.inventory.bots = new InventoryItem[0]; });
        TutorialSequence.HangarProgress progress = HangarManagerClient.m_HangarTutorialProgress;
        // The tutorial progress is saved and forced to Complete, then restored in the finally
        // block.
        HangarManagerClient.m_HangarTutorialProgress = TutorialSequence.HangarProgress.Complete;
        // The name is cleared so the assertion cannot pass on a name left by an earlier test.
        TUUIDataStore.instance.SetValue("Garage.SelectedBot.Name", "");
        UIGarage garage = Garage();
        GameObject screen = garage.gameObject;
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            // Either listed bot passes; the test requires only that one of them is selected.
            Assert.Contains(TUUIDataStore.instance.GetValue<string>("Garage.SelectedBot.Name"), new[] { "A022", "A014" });
        }
        finally
        {
            UnityEngine.Object.Destroy(screen);
            EngineHost.Frame();
            HangarManagerClient.m_HangarTutorialProgress = progress;
            RemoveItems(items);
            TestGame.SyncCharacter(c => { c.currentBotId = current; c.inventory.bots = null; });
        }
    }

    // Garage (UIGarage): a garage that was closed no longer answers the hangar tutorial's end, which an open garage
    // answers by showing the loadout.
    [Fact]
    public void AClosedGarageNoLongerAnswersTheTutorialsEnd()
    {
        Assert.NotNull(TestGame.User);
        GameObject screen = new GameObject("UIGarage");
        // On an active GameObject the component starts at once; Frame after Destroy lets Unity's
        // deferred destroy finish.
        screen.AddComponent<UIGarage>();
        UnityEngine.Object.Destroy(screen);
        EngineHost.Frame();
        // IsActive goes true and then false, with ShowLoadout forced false in between, so
        // ShowLoadout would become true only through the tutorial's end.
        TUUIDataStore.instance.SetValue("HangarTutorial.IsActive", true);
        TUUIDataStore.instance.SetValue("Garage.ShowLoadout", false);
        TUUIDataStore.instance.SetValue("HangarTutorial.IsActive", false);
        Assert.False(TUUIDataStore.instance.GetValue<bool>("Garage.ShowLoadout"));
    }
}
