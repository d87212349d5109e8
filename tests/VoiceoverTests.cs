/*
 * Boots a simulated game host and checks the Seia Huntress voiceover from end to end: sound event
 * registration, keybind playback, lobby greetings, the enable toggle, the settings menu, and
 * behaviour when Risk of Options or the skin is absent. Each test calls Host.Boot, optionally with
 * config text, then drives input through Press and the Game helpers. It compares
 * AkSoundEngine.played, a list of "event on object" strings, with the expected lines. The lines
 * table supplies the expected event names, keybind order and option order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.Audio;
using RoR2.ContentManagement;
using UnityEngine;
using Xunit;

public class VoiceoverTests
{
    /// <summary>
    /// Config text that turns voicelines off; more sections are appended to it so one boot carries
    /// both settings.
    /// </summary>
    private const string Off = "[Settings]\nEnable Voicelines = false\n";

    // Each keybind with the event that its line plays.
    private static readonly Dictionary<string, string> lines = new Dictionary<string, string>
    {
        ["Title"] = "Title", ["Hurt"] = "Hurt", ["Shout"] = "Shout", ["Thanks"] = "Thanks", ["Bang"] = "Bang",
        ["Retire"] = "Retire", ["Pointless"] = "Pointless", ["Protagonist"] = "TpStart_3", ["Ex 1"] = "Ex_1",
        ["Ex 2"] = "Ex_2", ["Ex 3"] = "Ex_3", ["Ex Level 1"] = "Ex_Lv_1", ["Ex Level 2"] = "Ex_Lv_2",
        ["Ex Level 3"] = "Ex_Lv_3", ["Common Skill"] = "Common"
    };

    /// <summary>
    /// Single throws if the key is missing or registered twice, so every lookup also checks that
    /// the key is unique.
    /// </summary>
    private static BaseOption Option(string key) => ModSettingsManager.options.Single(o => o.Entry.Definition.Key == key);

    /// <summary>
    /// Advances the engine 0.05 seconds after the chord so the input is handled before any
    /// assertion reads the played list.
    /// </summary>
    private static void Press(KeyCode key, params KeyCode[] modifiers)
    {
        Engine.PressKey(key, modifiers);
        Engine.Step(0.05f);
    }

    [Fact]
    public void SoundEventsReachTheGameAndPlayFromTheBank()
    {
        Host.Boot();
        NetworkSoundEventDef[] defs = ContentManager.networkSoundEventDefs;
        // Registered events must be exactly the prefixed lines, in any order, and each akId must
        // be the hash of its own name.
        Assert.Equal(lines.Values.Select(line => "Play_SeiaHuntress_" + line).OrderBy(n => n), defs.Select(d => d.eventName).OrderBy(n => n));
        Assert.All(defs, def => Assert.Equal(AkSoundEngine.GetIDFromString(def.eventName), def.akId));
        var player = new GameObject("Player");
        foreach (NetworkSoundEventDef def in defs)
        {
            EntitySoundManager.EmitSoundServer(def.index, player);
        }
        Assert.Equal(defs.Select(def => def.eventName + " on Player"), AkSoundEngine.played);
    }

    [Fact]
    public void EachKeybindPlaysItsLineFromTheSeiaBody()
    {
        // Hurt is rebound to a chord, so F2 alone must stay silent while LeftControl plus F2
        // plays.
        Host.Boot(config: "[Keybinds]\nHurt = LeftControl + F2\n");
        Game.Spawn("HuntressBody", 0);
        // The skin 0 body is spawned too, to show that only the body named Seia speaks.
        Game.Spawn("HuntressBody", 2).gameObject.name = "Seia";
        Press(KeyCode.F2);
        Assert.Empty(AkSoundEngine.played);
        Press(KeyCode.F2, KeyCode.LeftControl);
        Assert.Equal(new[] { "Play_SeiaHuntress_Hurt on Seia" }, AkSoundEngine.played);
        AkSoundEngine.played.Clear();
        // Skips the first KeyCode value, None, and takes one distinct key per line, so each
        // binding is a real and unique key.
        KeyCode[] keys = Enum.GetValues<KeyCode>().Skip(1).Take(lines.Count).ToArray();
        foreach (var (line, key) in lines.Keys.Zip(keys))
        {
            Option(line).SetValue(new KeyboardShortcut(key));
            Press(key);
        }
        Assert.Equal(lines.Values.Select(line => $"Play_SeiaHuntress_{line} on Seia"), AkSoundEngine.played);
    }

    [Fact]
    public void LobbyGreetingWhenSeiaIsSelected()
    {
        Host.Boot();
        DateTime today = DateTime.Today;
        // Works out which seasonal greeting, if any, applies today, so the expected list holds on
        // any day.
        string seasonal = (today.Month, today.Day) switch
        {
            (1, 1) or (12, 31) => "Newyear",
            (9, 29) => "bday",
            (10, 30) or (10, 31) => "Halloween",
            (12, 24) or (12, 25) => "xmas",
            _ => null
        };
        // Returns the first seed below 1000 whose first roll in 0 to 100 satisfies the predicate;
        // reseeding with it forces the component's next roll.
        int Seed(Func<float, bool> roll) => Enumerable.Range(0, 1000).First(seed =>
        {
            UnityEngine.Random.InitState(seed);
            return roll(UnityEngine.Random.Range(0f, 100f));
        });
        if (seasonal != null)
        {
            Game.SelectSkin("HuntressBody", 2);
        }
        // Per the expected list, a roll under 5 plays Title and a roll of 5 or more plays Lobby;
        // selecting skin 1 afterwards adds nothing.
        UnityEngine.Random.InitState(Seed(roll => roll < 5));
        Game.SelectSkin("HuntressBody", 2);
        UnityEngine.Random.InitState(Seed(roll => roll >= 5));
        Game.SelectSkin("HuntressBody", 2);
        Game.SelectSkin("HuntressBody", 1);
        var expected = new[] { "Title", "Lobby" }.Select(line => $"Play_SeiaHuntress_{line} on HuntressDisplay(Clone)");
        if (seasonal != null)
        {
            expected = expected.Prepend($"Play_SeiaHuntress_Lobby_{seasonal} on HuntressDisplay(Clone)");
        }
        Assert.Equal(expected, AkSoundEngine.played);
    }

    [Fact]
    public void EnableVoicelinesOffSilencesEveryLineAndOnRestoresThem()
    {
        Host.Boot(config: Off + "[Keybinds]\nBang = B\n");
        // With voicelines off at boot, every event def is blanked to akId 0 and an empty name.
        Assert.All(ContentManager.networkSoundEventDefs, def => Assert.True(def.akId == 0 && def.eventName == ""));
        Game.Spawn("HuntressBody", 2);
        Game.SelectSkin("HuntressBody", 2);
        Press(KeyCode.B);
        Assert.Empty(AkSoundEngine.played);
        // Turning the option on at runtime restores the ids without a reboot.
        Option("Enable Voicelines").SetValue(true);
        Assert.All(ContentManager.networkSoundEventDefs, def => Assert.Equal(AkSoundEngine.GetIDFromString(def.eventName), def.akId));
        Press(KeyCode.B);
        Assert.Equal(1, Host.Played("Play_SeiaHuntress_Bang on HuntressBody(Clone)"));
        // Turning it off again silences both the keybind and the skin selection line, leaving the
        // single earlier entry.
        Option("Enable Voicelines").SetValue(false);
        Press(KeyCode.B);
        Game.SelectSkin("HuntressBody", 2);
        Assert.Single(AkSoundEngine.played);
    }

    [Fact]
    public void SettingsMenuHoldsTheCheckboxKeybindsAndIcon()
    {
        Host.Boot();
        Assert.Equal(new[] { "Enable Voicelines" }.Concat(lines.Keys), ModSettingsManager.options.Select(o => o.Entry.Definition.Key));
        Assert.IsType<CheckBoxOption>(ModSettingsManager.options[0]);
        Assert.All(ModSettingsManager.options.Skip(1), option => Assert.IsType<KeyBindOption>(option));
        Assert.Equal("seia", ModSettingsManager.modIcon.name);
    }

    [Fact]
    public void WithoutRiskOfOptionsTheMenuIsSkippedAndTheVoiceoverWorks()
    {
        // With no Risk of Options, no options or icon are registered, yet the configured key still
        // plays.
        Host.Boot(config: "[Keybinds]\nShout = S\n", riskOfOptions: false);
        Assert.Empty(ModSettingsManager.options);
        Assert.Null(ModSettingsManager.modIcon);
        Game.Spawn("HuntressBody", 2);
        Press(KeyCode.S);
        Assert.Equal(1, Host.Played("Play_SeiaHuntress_Shout on HuntressBody(Clone)"));
    }

    [Fact]
    public void VoiceoverIsRegisteredForTheSkinAndLogsWithoutIt()
    {
        Host.Boot();
        Assert.Contains(Game.Spawn("HuntressBody", 2).gameObject.GetComponents<MonoBehaviour>(), c => c.GetType().Name == "SeiaHuntressVoiceoverComponent");
        Assert.DoesNotContain(Game.Spawn("HuntressBody", 0).gameObject.GetComponents<MonoBehaviour>(), c => c.GetType().Name == "SeiaHuntressVoiceoverComponent");
        // Booting with only the voiceover plugin leaves the skin def absent: an error is logged,
        // the checkbox and fifteen keybinds are still registered, and skin selection stays silent.
        string log = Host.Boot(plugins: Host.Voiceover);
        Assert.Contains("[Error:Unity Log] SeiaHuntressVoiceover: Seia Huntress SkinDef not found. Voicelines will not work!", log);
        Assert.Equal(16, ModSettingsManager.options.Count);
        Game.SelectSkin("HuntressBody", 1);
        Assert.Empty(AkSoundEngine.played);
    }
}
