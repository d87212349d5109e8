// Stand-in for the game as the host drives it: the content it builds (the Huntress, her lobby
// display and survivor, the two shaders, two items), the boot order, the lobby and a run.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using MonoMod.RuntimeDetour.HookGen;
using RiskOfOptions;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;

namespace RoR2
{
    public static class Game
    {
        // The lobby selected a skin: the body prefab, the skin index and the mannequin.
        public static Action<GameObject, int, GameObject> onSurvivorSkinSelected;
        private static GameObject mannequin;

        // Fresh engine and game state with the game's own content, before the loader runs.
        public static void Reset()
        {
            Engine.Reset();
            HookEndpointManager.Reset();
            GlobalEventManager.Reset();
            AkSoundEngine.Reset();
            ModSettingsManager.Reset();
            onSurvivorSkinSelected = null;
            mannequin = null;
            RoR2Application.onLoad = null;
            ModelSkinController.onSkinApplied = null;
            CharacterBody.onBodyStartGlobal = null;
            CharacterBody.instancesList.Clear();
            ContentManager.collectContentPackProviders = null;
            ContentManager.networkSoundEventDefs = new NetworkSoundEventDef[0];
            BodyCatalog.availability = new ResourceAvailability();
            SkinCatalog.skinsByBody = new SkinDef[0][];
            Language.currentLanguage = new Language();
            BuildContent();
        }

        // The game's boot, in its order, with the plugins below <gameFolder>/BepInEx/plugins.
        public static void Boot(string gameFolder, params Type[] installedPlugins)
        {
            Chainloader.Start(gameFolder, installedPlugins);
            Engine.Step(1 / 60f);
            ContentManager.LoadContentPacks();
            for (int i = 0; i < BodyCatalog.bodyPrefabs.Length; i++)
            {
                BodyCatalog.bodyPrefabs[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
            }
            BodyCatalog.availability.MakeAvailable();
            SkinCatalog.Init();
            Language.currentLanguage.LoadStrings();
            RoR2Application.onLoad?.Invoke();
        }

        // The lobby shows the survivor's display prefab wearing its display's skin at skinIndex.
        public static GameObject SelectSkin(string bodyName, int skinIndex)
        {
            SurvivorDef survivor = ContentManager.survivorDefs.First(def => def.bodyPrefab.name == bodyName);
            if (mannequin)
            {
                UnityEngine.Object.Destroy(mannequin);
            }
            mannequin = UnityEngine.Object.Instantiate(survivor.displayPrefab);
            mannequin.GetComponentInChildren<ModelSkinController>().ApplySkin(skinIndex);
            onSurvivorSkinSelected?.Invoke(survivor.bodyPrefab, skinIndex, mannequin);
            return mannequin;
        }

        // A body of the run, wearing its skin at skinIndex.
        public static CharacterBody Spawn(string bodyName, int skinIndex)
        {
            CharacterBody body = UnityEngine.Object.Instantiate(BodyCatalog.FindBodyPrefab(bodyName)).GetComponent<CharacterBody>();
            body.skinIndex = skinIndex;
            body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().ApplySkin(skinIndex);
            CharacterBody.instancesList.Add(body);
            // In the game this event is raised from the body's Start, which Unity calls after
            // Instantiate returns; this stub raises it at once, after the skin is applied and the
            // body is added to instancesList.
            CharacterBody.onBodyStartGlobal?.Invoke(body);
            return body;
        }

        public static void FailShrineOfChance(CharacterBody activator) => GlobalEventManager.onShrineOfChanceFailed?.Invoke(activator);

        public static void ChargeHoldoutZone() => GlobalEventManager.onHoldoutZoneCharged?.Invoke();

        public static void DefeatMithrix() => GlobalEventManager.onMithrixDefeated?.Invoke();

        private static void BuildContent()
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Addressables.registered["RoR2/Base/Shaders/HGStandard.shader"] = new Shader { name = "HGStandard" };
            Addressables.registered["RoR2/Base/Shaders/HGCloudRemap.shader"] = new Shader { name = "HGCloudRemap" };

            var body = new GameObject("HuntressBody");
            body.transform.SetParent(prefabs.transform);
            var characterBody = body.AddComponent<CharacterBody>();
            var health = characterBody.healthComponent = body.AddComponent<HealthComponent>();
            health.body = characterBody;
            health.fullHealth = health.health = 90;
            body.AddComponent<Inventory>();
            var modelBase = new GameObject("ModelBase");
            modelBase.transform.SetParent(body.transform);
            body.AddComponent<ModelLocator>().modelTransform = HuntressModel(modelBase.transform, characterBody);

            var display = new GameObject("HuntressDisplay");
            display.transform.SetParent(prefabs.transform);
            HuntressModel(display.transform, null);

            var survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            survivor.name = "Huntress";
            survivor.bodyPrefab = body;
            survivor.displayPrefab = display;
            Addressables.registered["RoR2/Base/Huntress/Huntress.asset"] = survivor;
            ContentManager.survivorDefs = new[] { survivor };
            BodyCatalog.bodyPrefabs = new[] { body };
            ItemCatalog.itemDefs = new[] { Item("Syringe", ItemTier.Tier1), Item("Behemoth", ItemTier.Tier3) };
        }

        private static Transform HuntressModel(Transform parent, CharacterBody body)
        {
            var model = new GameObject("mdlHuntress");
            model.transform.SetParent(parent);
            model.AddComponent<CharacterModel>().body = body;
            foreach (string side in new[] { "l", "r" })
            {
                Bones(model.transform, $"HuntressArmature/ROOT/base/pelvis/thigh.{side}/calf.{side}/foot.{side}/toe.{side}");
                Bones(model.transform, $"HuntressArmature/ROOT/base/stomach/chest/upper_arm.{side}/lower_arm.{side}/hand.{side}/thumb.1.{side}/thumb.2.{side}");
                // At rest the thighs point down from the pelvis.
                model.transform.Find($"HuntressArmature/ROOT/base/pelvis/thigh.{side}").localRotation = Quaternion.Euler(180, 0, 0);
            }
            Bones(model.transform, "HuntressArmature/ROOT/base/stomach/chest/head");
            Transform[] bones = model.transform.Find("HuntressArmature").GetComponentsInChildren<Transform>(true);
            var material = new Material { name = "matHuntress" };
            foreach (string name in new[] { "HuntressMesh", "HuntressScarfMesh", "BowMesh", "BowString", "Quad 1", "Quad 2",
                "Quad Cluster 1", "Quad Cluster 2", "Quad Cluster 3", "Quad Cluster 4", "Quad Cluster 5", "Flash" })
            {
                var child = new GameObject(name);
                child.transform.SetParent(model.transform);
                if (name.EndsWith("Mesh"))
                {
                    var skinned = child.AddComponent<SkinnedMeshRenderer>();
                    skinned.bones = bones;
                    skinned.sharedMesh = new Mesh { name = name };
                }
                (child.GetComponent<Renderer>() ?? child.AddComponent<Renderer>()).sharedMaterial = material;
            }
            // The charged flash is hidden until the bow is charged.
            model.transform.Find("Flash").gameObject.SetActive(false);
            model.AddComponent<ModelSkinController>().skins = new[] { GameSkin("skinHuntressDefault", model), GameSkin("skinHuntressAlt", model) };
            return model.transform;
        }

        private static void Bones(Transform parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                Transform bone = parent.Find(name);
                if (!bone)
                {
                    bone = new GameObject(name).transform;
                    bone.SetParent(parent);
                }
                parent = bone;
            }
        }

        private static SkinDef GameSkin(string name, GameObject model)
        {
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = name;
            skin.nameToken = name == "skinHuntressDefault" ? "SKIN_HUNTRESS_DEFAULT" : "SKIN_HUNTRESS_ALT";
            skin.rootObject = model;
            skin.skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo
                {
                    renderer = model.transform.Find("HuntressMesh").GetComponent<Renderer>(),
                    defaultMaterial = new Material { name = "mat" + name.Substring(4) },
                    defaultShadowCastingMode = ShadowCastingMode.On
                }
            };
            return skin;
        }

        private static ItemDef Item(string name, ItemTier tier)
        {
            var item = ScriptableObject.CreateInstance<ItemDef>();
            item.name = name;
            item.tier = tier;
            return item;
        }
    }
}
