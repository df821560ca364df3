/*
 * Two tests drive the level-up popup through its static Show and check its effects. The first
 * builds a five-level commander levelling asset in memory, filling private fields by reflection.
 * It registers the asset under the path the progression asset manager loads from and clears the
 * manager's static instance so the next use reloads it. It then sets the character's level and
 * last known level-up, and reads the popup's values from the UI data store. Each finally block
 * undoes its setup, so later tests see the shared character, asset table and event listeners
 * unchanged.
 */
using System.Reflection;
using Game.Progression;
using Game.Progression.Assets;
using Game.Progression.LevellingData;
using Game.Progression.SaveData;
using UnityEngine;
using WelreLia;
using Xunit;

public class LevelUpTests
{
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    // The level-up popup shows the commander level reached and the relics the build's levelling asset awards up to it.
    [Fact]
    public void LevelUpPopupShowsTheCommanderLevelAndRelicsFromTheLevellingAsset()
    {
        Assert.NotNull(TestGame.User);
        LevellingAsset asset = ScriptableObject.CreateInstance<LevellingAsset>();
        asset.SetLevellingAssetType(LevellingAssetType.Commander);
        ProgressionLevelInfo[] levels = new ProgressionLevelInfo[5];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = new ProgressionLevelInfo(LevellingAssetType.Commander, i);
            LevellingActionInfo relics = new LevellingActionInfo(LevellingAssetType.Commander);
            typeof(LevellingActionInfo).GetField("m_commanderActionId", Private).SetValue(relics, LevellingActionIdCommander.RelicAward);
            // Level index i awards 10 × i relics, so the five levels give 0, 10, 20, 30 and 40.
            typeof(LevellingActionInfo).GetField("m_RelicReward", Private).SetValue(relics, 10 * i);
            typeof(ProgressionLevelInfo).GetField("m_levelingActions", Private).SetValue(levels[i], new[] { relics });
        }
        typeof(LevellingAsset).GetField("m_levellingInfo", Private).SetValue(asset, levels);
        EngineHost.Assets["Progression/LevellingAssets/Commander"] = asset;
        FieldInfo manager = typeof(ProgressionAssetManager).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic);
        // Clearing the singleton here matters because the manager may already hold assets loaded
        // without this one.
        manager.SetValue(null, null);   // loads the assets on first use
        SaveDataProgression before = TestGame.Character.CharacterProgressionInfo;
        // The character is shared game state, so it is saved here and restored in finally.
        int lastKnown = TestGame.Character.lastKnownLevelUp;
        try
        {
            TestGame.SyncCharacter(c =>
            {
                c.CharacterProgressionInfo = new SaveDataProgression { CommanderProgressionInfo = new SaveDataProgressionInfo { CurrentLevel = 3 } };
                c.lastKnownLevelUp = 1;
            });
            UILevelUpPopup.Show();
            // The expected reached level is one above CurrentLevel 3.
            Assert.Equal("4", TUUIDataStore.instance.GetValue<string>("LevelUp.LevelReached"));
            Assert.Equal("+50 Relics", TUUIDataStore.instance.GetValue<string>("LevelUp.RelicsAmount"));   // levels 2 and 3
        }
        finally
        {
            EngineHost.Assets.Remove("Progression/LevellingAssets/Commander");
            // Cleared again so the next use reloads without the removed asset.
            manager.SetValue(null, null);
            Object.Destroy(asset);
            TestGame.SyncCharacter(c => { c.CharacterProgressionInfo = before; c.lastKnownLevelUp = lastKnown; });
        }
    }

    // The level-up popup shown without closeContinuously (Show's default) closes from its own confirm button.
    [Fact]
    public void LevelUpPopupClosesOnConfirm()
    {
        Assert.NotNull(TestGame.User);
        GameObject listener = new GameObject("CloseListener"), popup = new GameObject("UILevelUpPopup");
        // Kept inactive so adding UILevelUpPopup below does not run Unity's Awake before
        // ConfirmClicked is called.
        popup.SetActive(false);
        string closed = null;
        EventDispatcher.EventDelegate<TUUIRoot.TUUIEvent_CloseScene> onClose = e => closed = e.sceneName;
        EventDispatcher.instance.AddEventListener(listener, onClose);
        try
        {
            UILevelUpPopup.Show(new LevelUpResult { currentLevel = 2 });
            popup.AddComponent<UILevelUpPopup>().ConfirmClicked();
            Assert.Equal("UILevelUpPopup", closed);
        }
        finally
        {
            // The listener is removed before its GameObject is destroyed, so the dispatcher keeps
            // no handler for the test's closed variable.
            EventDispatcher.instance.RemoveEventListener(onClose);
            Object.Destroy(listener);
            Object.Destroy(popup);
        }
    }
}
