// The example host: it plays the mod loader's and the game's part, the way a player starts the game
// with both plugins (and Risk Of Options) installed in BepInEx/plugins beside this program.
using System;
using System.Linq;
using BepInEx.Configuration;
using MwSkinAdditions;
using RiskOfOptions;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

Game.Reset();
Game.Boot(AppContext.BaseDirectory, typeof(RiskOfOptionsPlugin));

Console.WriteLine($"\nSkin name: {Language.GetString("DALMERA_SKIN_DEFSEIAHUNTRESS_NAME")}");
// The run-time body and the lobby's display model each have their own ModelSkinController, so the
// skin list is printed for both.
foreach (GameObject prefab in new[] { BodyCatalog.FindBodyPrefab("HuntressBody"), ContentManager.survivorDefs[0].displayPrefab })
{
    SkinDef[] skins = prefab.GetComponentInChildren<ModelSkinController>().skins;
    Console.WriteLine($"{prefab.name}: skins {string.Join(", ", skins.Select(s => s.name))}");
}
// Last() picks the most recently listed skin for the body, which is the Seia skin only while
// nothing is registered after it.
SkinDef seia = SkinCatalog.FindSkinsForBody(BodyCatalog.FindBodyIndex("HuntressBody")).Last();
// Where(m => m) uses Unity's bool test to drop renderers without a live material, and Distinct
// prints a material shared by several renderers once.
foreach (Material material in seia.skinDefParams.rendererInfos.Select(i => i.defaultMaterial).Where(m => m).Distinct())
{
    Console.WriteLine($"  {material.name}: {material.shader.name}");
}

Console.WriteLine($"\nSettings menu, icon \"{ModSettingsManager.modIcon.name}\":");
foreach (var option in ModSettingsManager.options)
{
    Console.WriteLine($"  [{option.GetType().Name}] {option.Entry.Definition.Key} = {option.Entry.BoxedValue}");
}
Console.WriteLine("The player binds Title to F1 in the menu.");
// First throws if no option's key is exactly "Title".
ModSettingsManager.options.First(o => o.Entry.Definition.Key == "Title").SetValue(new KeyboardShortcut(KeyCode.F1));

void PrintModel(Transform model, SkinDef skin)
{
    foreach (var activation in skin.skinDefParams.gameObjectActivations)
    {
        // The spawned object is found first by the path of its attachment point below the skin's
        // root, then by the prefab's name. If either does not match, Find returns null and the
        // next line throws.
        Transform t = model.Find(Util.BuildPrefabTransformPath(skin.rootObject.transform, activation.gameObject.transform)).Find(activation.prefab.name);
        Console.WriteLine($"  {t.name} under {t.parent.name} at {t.localPosition}, scale {t.localScale}");
    }
    Console.WriteLine($"  HuntressMesh bones: {model.Find("HuntressMesh").GetComponent<SkinnedMeshRenderer>().bones.Length}");
    var link = model.GetComponentInChildren<AddDynamicColliders>().links.Single();
    Console.WriteLine($"  {link.bone.name} collides with {link.collider.name}");
    Transform arm = model.Find("HuntressArmature/ROOT/base/stomach/chest/upper_arm.r");
    Console.WriteLine($"  upper_arm.r: position {arm.localPosition}, scale {arm.localScale}");
}

Console.WriteLine("\nLobby: the player selects Seia.");
// 2 is an index into the body's skin list, the same index the mannequin's controller is read at
// below.
GameObject mannequin = Game.SelectSkin("HuntressBody", 2);
Engine.Step(0.1f);
ModelSkinController display = mannequin.GetComponentInChildren<ModelSkinController>();
PrintModel(display.transform, display.skins[2]);

Console.WriteLine("\nRun: Seia spawns.");
CharacterBody huntress = Game.Spawn("HuntressBody", 2);
Engine.Step(0.1f);
Transform model = huntress.GetComponent<ModelLocator>().modelTransform;
PrintModel(model, seia);
Console.WriteLine("The player presses F1.");
// The press and the step go together, because the shortcut reacts only in the frame the key goes
// down.
Engine.PressKey(KeyCode.F1);
Engine.Step(0.1f);
Console.WriteLine("Seia takes a hit.");
huntress.healthComponent.TakeDamage(10);
Engine.Step(0.1f);
Engine.Step(0.1f);
var face = model.Find("HuntressMesh").GetComponent<SkinnedMeshRenderer>();
foreach (string key in new[] { "HighBlink", "BrowAngry", "MouthHurt" })
{
    // Weights run from 0 to 100 and print rounded to whole numbers.
    Console.WriteLine($"  {key}: {face.GetBlendShapeWeight(face.sharedMesh.GetBlendShapeIndex(key)):0}");
}
