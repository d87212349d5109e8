/*
 * Boots the game afresh for each test in a new temporary folder, copying the named plugin folders
 * from the test output and optionally writing a config, while capturing what is written to the
 * console. The other members read the booted game: the skin controllers, a body's model,
 * blend-shape weights and sound lines played, and Wait advances the engine in fixed 0.05-second
 * steps. Parallel test runs are turned off, which keeps tests from sharing game and the redirected
 * console at once.
 */
using System;
using System.IO;
using System.Linq;
using RiskOfOptions;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as a player does, in a new game folder holding the installed plugin folders.
internal static class Host
{
    public const string Skin = "001_SeiaHuntress", Voiceover = "002_SeiaHuntressVoiceover";
    private static string game;

    // Returns what the game and the plugins logged while booting.
    public static string Boot(Action beforeLoader = null, string config = null, bool riskOfOptions = true, params string[] plugins)
    {
        // The previous boot's folder is removed here, so the last test's folder stays behind after
        // the run.
        if (game != null)
        {
            Directory.Delete(game, true);
        }
        game = Path.Combine(Path.GetTempPath(), "seia-" + Guid.NewGuid().ToString("N"));
        foreach (string plugin in plugins.Length > 0 ? plugins : new[] { Skin, Voiceover })
        {
            string folder = Directory.CreateDirectory(Path.Combine(game, "BepInEx", "plugins", plugin)).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins", plugin)))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
        }
        if (config != null)
        {
            Directory.CreateDirectory(Path.Combine(game, "BepInEx", "config"));
            File.WriteAllText(Path.Combine(game, "BepInEx", "config", "com.Zalbetro.SeiaHuntressVoiceover.cfg"), config);
        }
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Game.Reset();
            // beforeLoader runs between Reset and Boot, so a test can change prefabs or content
            // before the plugins load.
            beforeLoader?.Invoke();
            Game.Boot(game, riskOfOptions ? new[] { typeof(RiskOfOptionsPlugin) } : new Type[0]);
        }
        finally
        {
            // Restored in finally so later output reaches the console even when boot throws.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public static ModelSkinController BodyController => BodyCatalog.FindBodyPrefab("HuntressBody").GetComponentInChildren<ModelSkinController>(true);

    public static ModelSkinController LobbyController => ContentManager.survivorDefs[0].displayPrefab.GetComponentInChildren<ModelSkinController>();

    public static Transform Model(CharacterBody body) => body.GetComponent<ModelLocator>().modelTransform;

    public static float Weight(Transform model, string blendShapeKey)
    {
        var renderer = model.Find("HuntressMesh").GetComponent<SkinnedMeshRenderer>();
        return renderer.GetBlendShapeWeight(renderer.sharedMesh.GetBlendShapeIndex(blendShapeKey));
    }

    public static void Wait(float seconds)
    {
        // The time is rounded to whole steps: 0.25 s gives 5 steps, 0.6 s gives 12, and 0.02 s
        // gives none.
        for (int i = 0; i < Math.Round(seconds / 0.05f); i++)
        {
            Engine.Step(0.05f);
        }
    }

    public static int Played(string line) => AkSoundEngine.played.Count(played => played == line);
}
