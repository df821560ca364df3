/*
 * Exercises the options screen without its prefab. OptionsScreen builds the screen object
 * inactive, fills its private drop-down lists, item collections, key bindings panel and music
 * slider through reflection, and only then activates it and runs a frame. Each test then calls a
 * screen handler directly and checks either the RPC the server got or the quality level in effect.
 * Each test restores, in finally, the setting it changed.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    // Apply on the options screen sends the whole options, with the music volume the player set, to the game server.
    [Fact]
    public void AppliedMusicVolumeReachesTheServerInTheOptions()
    {
        Assert.NotNull(TestGame.User);
        // Saved so that finally can put the music volume back for later tests.
        float before = OptionsManager.GetMusicVolume();
        GameObject screen = OptionsScreen(out UIOptions options, out UISlider music);
        try
        {
            music.value = 0.25f;   // the player drags the music slider
            options.OnApplyClicked();
            // The options carry the volume packed into a byte, so the expected value is packed the
            // same way before it is compared.
            byte sent = Conversion.PackUnsignedFloat01(0.25f);
            // This matches only a SetOptions whose first argument is an Options holding that
            // packed volume, waiting up to ReceivedRpc's default of 10 seconds.
            Assert.NotNull(TestGame.ReceivedRpc("SetOptions", r => r.args[0] is Options o && o.musicVolume == sent));
        }
        finally
        {
            Object.Destroy(screen);
            OptionsManager.SetMusicVolume(before);
            EngineHost.Frame();
        }
    }

    // Auto detect on the graphics tab (also what resetting the tab does) puts the guessed quality level in effect.
    [Fact]
    public void AutoDetectAppliesTheGuessedQuality()
    {
        Assert.NotNull(TestGame.User);
        int before = QualitySettings.GetQualityLevel(), guess = AutoQualitySettings.GuessAppropriateQuality();
        // Sets the level away from the guess (1 if the guess is 0, otherwise 0), so the assertion
        // can only pass if the handler changed it; a guess of 3 starts the test at 0.
        QualitySettings.SetQualityLevel(guess == 0 ? 1 : 0);
        GameObject screen = OptionsScreen(out UIOptions options, out _);
        try
        {
            options.AutoDetectGraphicsClicked();
            Assert.Equal(guess, QualitySettings.GetQualityLevel());
        }
        finally
        {
            Object.Destroy(screen);
            QualitySettings.SetQualityLevel(before);
            EngineHost.Frame();
        }
    }

    /// <summary>The options screen's objects as its prefab holds them: the drop-down lists, the key bindings panel, the music slider.</summary>
    static GameObject OptionsScreen(out UIOptions options, out UISlider music)
    {
        GameObject screen = new GameObject("UIOptions");
        // The object stays inactive while components and fields are added, so the screen does not
        // wake until SetActive(true) below, with every field in place.
        screen.SetActive(false);
        options = screen.AddComponent<UIOptions>();
        options.category = "Options";
        Set(options, "qualityDropDownList", List(screen, "Quality"));
        Set(options, "resolutionDropDownList", List(screen, "Resolution"));
        Set(options, "AutohideChatDropDownList", List(screen, "10s", "30s", "60s", "Off"));
        Set(options, "UnhideChatDropDownList", List(screen, "Any", "New", "All"));
        Set(options, "AudioSpeakerDropDownList", List(screen, "Mono", "Stereo", "Quad", "5.1", "7.1"));
        foreach (string items in new[] { "AutoHideChatItems", "UnhideChatItems" })
        {
            // Both collections are private; each gets a new instance of whatever type its field
            // declares, made through that type's parameterless constructor.
            FieldInfo field = typeof(UIOptions).GetField(items, BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(options, System.Activator.CreateInstance(field.FieldType));
        }
        GameObject panel = new GameObject("KeyBindingPanel");
        panel.transform.parent = screen.transform;
        panel.AddComponent<UIScrollView>();
        // UIKeyBindings sits on the screen object itself, while its panel is the child; the table
        // has an empty group array.
        options.keyBindingPanel = screen.AddComponent<UIKeyBindings>();
        options.keyBindingPanel.KeyBindingPanel = panel;
        options.keyBindingPanel.scrollBar = panel.AddComponent<UIScrollBar>();
        options.keyBindingPanel.keyBindingTable = ScriptableObject.CreateInstance<KeyBindingTable>();
        options.keyBindingPanel.keyBindingTable.groups = new KeyBindingGroup[0];
        music = new GameObject("MusicSlider").AddComponent<UISlider>();
        music.transform.parent = screen.transform;
        // Setting the slider's value in the test reaches the options handler through this
        // registration, as a drag would.
        EventDelegate.Add(music.onChange, options.OnSliderChange_Music);
        screen.SetActive(true);
        EngineHost.Frame();
        return screen;
    }

    static TUUIPopupList List(GameObject screen, params string[] items)
    {
        // The child is named after the first item, so at least one item must be passed.
        TUUIPopupList list = TestGame.Child(screen, items[0]).AddComponent<TUUIPopupList>();
        list.items = new List<string>(items);
        return list;
    }

    static void Set(object target, string name, object value)
    {
        // If no private instance field has that name, GetField returns null and the SetValue call
        // throws.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
