/*
 * Adds an extra skin to the game's Huntress body and to her lobby display model, built from an
 * asset bundle embedded in the assembly. Awake creates one shared EventSub and hands it to three
 * helper systems. Start loads the bundle, puts the game's own shaders onto several bundled
 * materials, hooks string loading so the skin has a display name, and waits for the body catalog.
 * When the catalog is ready, one builder method assembles a SkinDef (renderers, mesh swaps, and
 * spawned prefabs that graft extra bones into the skinned meshes), once for the body model and
 * once for the display model. The two SkinDefs are kept in a two-slot static array, which is then
 * handed to EventSub before its Init runs.
 */
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using BepInEx.Logging;
using System.Collections.Generic;
using System.IO;
using System;
using System.Reflection;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using MwSkinAdditions;

namespace SeiaHuntress {

    /// <summary>
    /// BepInEx finds and loads this plugin by the attribute's identifier, name and version. Apart
    /// from the Unity lifecycle methods and the Instance property, all state and logic here is
    /// static, so the catalog and language callbacks can reach it without an instance.
    /// </summary>
    [BepInPlugin("com.DalmeRa.SeiaHuntress", "SeiaHuntress", "1.0.0")]
    public class SeiaHuntressPlugin : BaseUnityPlugin {
        /// <summary>
        /// One object is shared by the three Init calls in Awake and by the hand-off in
        /// AfterBodyCatalogInit, so the helpers and the finished skins meet on the same instance.
        /// It is static because the catalog callback that finishes the setup is static.
        /// </summary>
        private static EventSub eventSub;

        /// <summary>
        /// Unity calls Awake before Start, so the three helpers are registered with eventSub before
        /// any skin exists. eventSub.skinDefs is filled much later, in AfterBodyCatalogInit, after
        /// the body catalog callback has built the skins.
        /// </summary>
        private void Awake() {
            eventSub = new EventSub();
            BoneTransformations.Init(eventSub);
            CorrectiveBlendShapes.Init(eventSub);
            Expressions.Init(eventSub);
        }

        /// <summary>
        /// Slot 0 holds the in-run body skin and slot 1 the lobby display skin. A slot stays null
        /// if building or attaching that skin failed or was skipped. eventSub receives this same
        /// array reference, not a copy.
        /// </summary>
        static SkinDef[] skins = new SkinDef[2];

        /// <summary>
        /// Holds a reference to every bundled material whose shader ReplaceShaders swapped, for as
        /// long as the plugin's static state lives.
        /// </summary>
        static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Loaded once in Start. Every asset lookup below (materials, meshes, icon, prefabs) reads
        /// from it, so it has to be set before ReplaceShaders or the catalog callback run.
        /// </summary>
        static AssetBundle assetBundle;

        /// <summary>
        /// Set as the first step of Start. InstanceLogger reads the plugin's BepInEx logger through
        /// it and gives null while Instance is still unset.
        /// </summary>
        internal static SeiaHuntressPlugin Instance { get; private set; }
        internal static ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// The order of these steps matters. Instance must exist before anything logs. The bundle
        /// must be loaded before ReplaceShaders reads materials from it. The catalog callback
        /// builds the skins from bundle assets, so it is registered only after the bundle is in
        /// place.
        /// </summary>
        private void Start() {
            Instance = this;
            // The bundle is read from a manifest resource embedded in this assembly. The using
            // block disposes the stream as soon as LoadFromStream returns.
            using (Stream assetBundleStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SeiaHuntress.dalmeraseiahuntress")) {
                assetBundle = AssetBundle.LoadFromStream(assetBundleStream);
            }

            // CallWhenAvailable defers BodyCatalogInit until the body catalog is ready, because
            // the skin builder needs the Huntress body prefab and its model from it.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // Installs a MonoMod hook on Language.LoadStrings. The delegate type (original method,
            // then instance) has to match LanguageLoadStrings, which receives the original and
            // decides when to call it.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);

            // Runs synchronously in Start, so the shader swap is done before the catalog callback
            // later loads the same material paths from the bundle for the renderer infos.
            ReplaceShaders();
        }

        /// <summary>
        /// Called only after AddHuntressBodyDefSeiaHuntressSkin has tried both the body skin and
        /// the lobby skin. eventSub.Init therefore sees whichever slots of skins were filled;
        /// failed ones are still null.
        /// </summary>
        static void AfterBodyCatalogInit() {
            eventSub.skinDefs = skins;
            eventSub.Init();
        }

        /// <summary>
        /// HGStandard goes onto the body and bow materials. HGCloudRemap goes onto the bow string,
        /// arrow and charged materials. These are the same asset paths the renderer infos load in
        /// CreateHuntressBodyDefSeiaHuntressSkin, so a path changed here should be changed there
        /// too.
        /// </summary>
        static void ReplaceShaders() {
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                    "Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBody.mat",
                    "Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBow.mat");
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGCloudRemap.shader",
                    "Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBowString.mat",
                    "Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat",
                    "Assets/SkinAssets/SeiaHuntress/matSeiaHuntressCharged.mat");
        }

        /// <summary>
        /// Loads the shader once by its Addressables key and blocks on WaitForCompletion until it
        /// is available. It then assigns that shader to each named bundle material in turn and
        /// records the material. With no material paths, the shader is still loaded but nothing
        /// else changes.
        /// </summary>
        static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths) {
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string materialPath in materialPaths) {
                // LoadAsset gives null for a path that is not in the bundle, and the shader
                // assignment on the next line would then throw, stopping the loop for any paths
                // after it.
                Material material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = shader;
                materialsWithRoRShader.Add(material);
            }
        }

        /// <summary>
        /// Runs the original loader first so the language's own strings are in place, then
        /// registers the display name under the same token that the SkinDef's nameToken uses.
        /// Because the hook stands in for the original method, leaving out the orig call would mean
        /// the language's strings are never loaded.
        /// </summary>
        static void LanguageLoadStrings(Action<Language> orig, Language self) {
            orig(self);
            self.SetStringByToken("DALMERA_SKIN_DEFSEIAHUNTRESS_NAME", "Seia");
        }

        /// <summary>
        /// Catalog callback. It builds and attaches both skins, then passes the skins array on to
        /// eventSub. The order of these two calls is what guarantees that eventSub sees the
        /// finished skins.
        /// </summary>
        static void BodyCatalogInit() {
            AddHuntressBodyDefSeiaHuntressSkin();
            AfterBodyCatalogInit();
        }

        #region Skins
        /// <summary>
        /// Called once the body skin has been appended to the body model's ModelSkinController. It
        /// stores the skin in slot 0 of skins for the later hand-off.
        /// </summary>
        static void HuntressBodyDefSeiaHuntressSkinAdded(SkinDef skinDef, GameObject bodyPrefab) {
            skins[0] = skinDef;
        }

        /// <summary>
        /// Builds one SkinDef for the given model and its ModelSkinController. It is called twice,
        /// once for the body model and once for the lobby display model, so each call creates new
        /// ScriptableObjects and new prefab clones. Each section runs inside Helpers.TryCatchThrow
        /// under a text label. The leading number given to ThrowIfNull or ThrowIfOutOfBounds is the
        /// element's position in the array being built. The catch blocks in
        /// AddHuntressBodyDefSeiaHuntressSkin log FieldException.Message as the field and
        /// ElementException.Index as the element, which is where these labels and numbers are meant
        /// to show up.
        /// </summary>
        static SkinDef CreateHuntressBodyDefSeiaHuntressSkin(GameObject mdl, ModelSkinController skinController) {

            // Passing true includes renderers on inactive objects, so renderers that are hidden in
            // the model can still be matched by name below.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);

            Light[] lights = mdl.GetComponentsInChildren<Light>(true);
            
            // The SkinDef carries the name, icon, unlock and base skins. The renderer, mesh,
            // activation and replacement data go into the SkinDefParams linked to it on the next
            // lines.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;
            skin.name = "DefSeiaHuntress";
            // The same token LanguageLoadStrings registers, so the display name shown for the skin
            // comes from that hook.
            skin.nameToken = "DALMERA_SKIN_DEFSEIAHUNTRESS_NAME";
            skin.rootObject = mdl;

            // Filled after the mesh replacements are set and read by every InsertBones
            // configuration in the activation block, so it has to be complete before that block
            // runs.
            List<string> skinnedRendererPaths = new List<string>();

            // The icon comes from the bundle by asset path; LoadAsset gives null if that path is
            // missing.
            Helpers.TryCatchThrow("Icon", () => {
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\SeiaHuntress\\Icons\\DefSeiaHuntressIcon.png");
            });

            // The skin is given no unlockable.
            Helpers.TryCatchThrow("Unlockable Name", () => {
                skin.unlockableDef = null;
            });

            // The base skin is element 1 of the controller's existing skins array. For the display
            // model this is element 1 of the display controller's own array, not of the body's.
            // The call happens before the caller grows that array, so the new skin is never its
            // own base.
            Helpers.TryCatchThrow("Base Skins", () => {
                skin.baseSkins = new SkinDef[] {
                    Helpers.ThrowIfOutOfBounds(0, "Index 1 is out of bounds of skins array", skinController.skins, 1),
                };
            });
            // There are twelve renderer slots, each matched by object name among the model's
            // renderers. FirstOrDefault takes the first renderer with that name, or null, and
            // ThrowIfNull's leading number (0 to 11) is the slot's position here. Slots 3 to 9 all
            // share the arrow material and slot 10 uses the charged material. The scarf has no
            // material and casts no shadows. The bow string, arrow and flash slots set
            // ignoreOverlays.
            Helpers.TryCatchThrow("Renderer Infos", () => {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[] {
                    new CharacterModel.RendererInfo {
                        // This path is one of those whose shader ReplaceShaders swapped, as are
                        // the bow, bow string, arrow and charged paths used below.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBody.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"HuntressMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = null,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"HuntressScarfMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressScarfMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBowString.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(2, "There is no renderer with the name \"BowString\"", renderers.FirstOrDefault(r => r.name == "BowString")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(3, "There is no renderer with the name \"Quad 1\"", renderers.FirstOrDefault(r => r.name == "Quad 1")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(4, "There is no renderer with the name \"Quad 2\"", renderers.FirstOrDefault(r => r.name == "Quad 2")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(5, "There is no renderer with the name \"Quad Cluster 1\"", renderers.FirstOrDefault(r => r.name == "Quad Cluster 1")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(6, "There is no renderer with the name \"Quad Cluster 2\"", renderers.FirstOrDefault(r => r.name == "Quad Cluster 2")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(7, "There is no renderer with the name \"Quad Cluster 3\"", renderers.FirstOrDefault(r => r.name == "Quad Cluster 3")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(8, "There is no renderer with the name \"Quad Cluster 4\"", renderers.FirstOrDefault(r => r.name == "Quad Cluster 4")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressArrow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(9, "There is no renderer with the name \"Quad Cluster 5\"", renderers.FirstOrDefault(r => r.name == "Quad Cluster 5")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressCharged.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = Helpers.ThrowIfNull(10, "There is no renderer with the name \"Flash\"", renderers.FirstOrDefault(r => r.name == "Flash")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/SkinAssets/SeiaHuntress/matSeiaHuntressBow.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Helpers.ThrowIfNull(11, "There is no renderer with the name \"BowMesh\"", renderers.FirstOrDefault(r => r.name == "BowMesh")),
                        hideOnDeath = false,
                        ignoresMaterialOverrides = false,
                    },
                };
            });

            // There are two entries. The main body renderer gets the bundled mesh, and the scarf
            // renderer is paired with a null mesh. Both lookups repeat the renderer names used in
            // slots 0 and 1 of the renderer infos, with the same element numbers.
            Helpers.TryCatchThrow("MeshReplacements", () => {
                skinParams.meshReplacements = new SkinDefParams.MeshReplacement[] {
                    new SkinDefParams.MeshReplacement {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SeiaHuntress\\Meshes\\SeiaMesh.mesh"),
                        renderer = Helpers.ThrowIfNull(0, "There is no renderer with the name \"HuntressMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressMesh")),
                    },
                    new SkinDefParams.MeshReplacement {
                        mesh = null,
                        renderer = Helpers.ThrowIfNull(1, "There is no renderer with the name \"HuntressScarfMesh\"", renderers.FirstOrDefault(r => r.name == "HuntressScarfMesh")),
                    },
                };
            });
            // Records the model-relative transform path of each replaced renderer that is a
            // SkinnedMeshRenderer. An `is` test on a null renderer is false, so such an entry adds
            // nothing. Example: if both the body and scarf renderers are skinned, two paths are
            // added, in mesh-replacement order.
            foreach (SkinDefParams.MeshReplacement meshReplacement in skinParams.meshReplacements) {
                if (meshReplacement.renderer is SkinnedMeshRenderer) {
                    // Util.BuildPrefabTransformPath makes the path relative to mdl.transform, so
                    // the same path finds the renderer on any instance of this model.
                    skinnedRendererPaths.Add(Util.BuildPrefabTransformPath(mdl.transform, meshReplacement.renderer.transform));
                }
            }

            // There are five activations, each on an existing transform found by path under the
            // model. Each sets shouldActivate to false and spawnPrefabOnModelObject to true with a
            // cloned bundle prefab, placed by the given local position, rotation and scale. The
            // pelvis, head and two hand entries add an InsertBones component through
            // Helpers.WithComponent, and the head entry also adds AddDynamicColliders.
            Helpers.TryCatchThrow("Game Object Activations", () => {
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[] {
                    new SkinDefParams.GameObjectActivation {
                        // Transform.Find gives null for a missing path, which ThrowIfNull reports
                        // as element 0 before .gameObject is read. The stomach prefab is spawned
                        // with zero offset, zero rotation and unit scale, and gets no extra
                        // component.
                        gameObject = Helpers.ThrowIfNull(0, "There is no renderer at path \"HuntressArmature/ROOT/base/stomach\"", mdl.transform.Find("HuntressArmature/ROOT/base/stomach")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = true,
                        localPosition = new Vector3(0, 0, 0),
                        localRotation = new Vector3(0, 0, 0),
                        localScale = new Vector3(1, 1, 1),
                        prefab = Helpers.ClonePrefab(assetBundle.LoadAsset<GameObject>("Assets/SkinAssets/SeiaHuntress/Prefabs/StomachAdditions.prefab")),
                    },
                    new SkinDefParams.GameObjectActivation {
                        gameObject = Helpers.ThrowIfNull(1, "There is no renderer at path \"HuntressArmature/ROOT/base/pelvis\"", mdl.transform.Find("HuntressArmature/ROOT/base/pelvis")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = true,
                        localPosition = new Vector3(-0.0007977168f, -0.04100994f, 0.002236098f),
                        localRotation = new Vector3(8.452301f, 23.09747f, 3.587013f),
                        localScale = new Vector3(1, 1, 1),
                        prefab = Helpers.WithComponent(Helpers.ClonePrefab(assetBundle.LoadAsset<GameObject>("Assets/SkinAssets/SeiaHuntress/Prefabs/PelvisAdditions.prefab")), (InsertBones c) => {
                            // Every InsertBones receives the skinned renderer paths collected from
                            // the mesh replacements, so all four bone grafts target the same
                            // renderers.
                            c.rendererPaths.AddRange(skinnedRendererPaths);
                            // afterPath is a model-relative bone path in the same slash-separated
                            // form Transform.Find uses above. Here it ends at the right foot's toe
                            // bone, although the prefab itself is attached at the pelvis.
                            c.afterPath = "HuntressArmature/ROOT/base/pelvis/thigh.r/calf.r/foot.r/toe.r";
                            // c.transform is the root of the spawned prefab clone, and it becomes
                            // the first entry of newBones.
                            Transform child = c.transform;
                            c.newBones.Add(child);
                            // Helpers.GetChild both returns the child at the given sibling index
                            // and hands it out through the out parameter. Each line therefore
                            // appends one bone and also names it for the lines after it. The
                            // variable names spell the sibling path from the root: child0300 is
                            // root child 0, then its child 3, then child 0, then child 0. The
                            // order of these Add calls is the order of newBones, so moving a line
                            // reorders the bone list.
                            c.newBones.Add(Helpers.GetChild(child, 0, out Transform child0));
                            c.newBones.Add(Helpers.GetChild(child0, 0, out Transform child00));
                            c.newBones.Add(Helpers.GetChild(child00, 0, out Transform child000));
                            c.newBones.Add(Helpers.GetChild(child000, 0, out Transform child0000));
                            c.newBones.Add(Helpers.GetChild(child0000, 0, out Transform child00000));
                            c.newBones.Add(Helpers.GetChild(child00000, 0, out Transform child000000));
                            c.newBones.Add(Helpers.GetChild(child000000, 0, out Transform child0000000));
                            // After the chain of six under child 0's first child, child 0's
                            // odd-numbered children 1, 3 and so on up to 15 are walked next. Each
                            // is taken with a chain five deeper, which adds six bones per branch.
                            c.newBones.Add(Helpers.GetChild(child0, 1, out Transform child01));
                            c.newBones.Add(Helpers.GetChild(child01, 0, out Transform child010));
                            c.newBones.Add(Helpers.GetChild(child010, 0, out Transform child0100));
                            c.newBones.Add(Helpers.GetChild(child0100, 0, out Transform child01000));
                            c.newBones.Add(Helpers.GetChild(child01000, 0, out Transform child010000));
                            c.newBones.Add(Helpers.GetChild(child010000, 0, out Transform child0100000));
                            c.newBones.Add(Helpers.GetChild(child0, 3, out Transform child03));
                            c.newBones.Add(Helpers.GetChild(child03, 0, out Transform child030));
                            c.newBones.Add(Helpers.GetChild(child030, 0, out Transform child0300));
                            c.newBones.Add(Helpers.GetChild(child0300, 0, out Transform child03000));
                            c.newBones.Add(Helpers.GetChild(child03000, 0, out Transform child030000));
                            c.newBones.Add(Helpers.GetChild(child030000, 0, out Transform child0300000));
                            c.newBones.Add(Helpers.GetChild(child0, 5, out Transform child05));
                            c.newBones.Add(Helpers.GetChild(child05, 0, out Transform child050));
                            c.newBones.Add(Helpers.GetChild(child050, 0, out Transform child0500));
                            c.newBones.Add(Helpers.GetChild(child0500, 0, out Transform child05000));
                            c.newBones.Add(Helpers.GetChild(child05000, 0, out Transform child050000));
                            c.newBones.Add(Helpers.GetChild(child050000, 0, out Transform child0500000));
                            c.newBones.Add(Helpers.GetChild(child0, 7, out Transform child07));
                            c.newBones.Add(Helpers.GetChild(child07, 0, out Transform child070));
                            c.newBones.Add(Helpers.GetChild(child070, 0, out Transform child0700));
                            c.newBones.Add(Helpers.GetChild(child0700, 0, out Transform child07000));
                            c.newBones.Add(Helpers.GetChild(child07000, 0, out Transform child070000));
                            c.newBones.Add(Helpers.GetChild(child070000, 0, out Transform child0700000));
                            c.newBones.Add(Helpers.GetChild(child0, 9, out Transform child09));
                            c.newBones.Add(Helpers.GetChild(child09, 0, out Transform child090));
                            c.newBones.Add(Helpers.GetChild(child090, 0, out Transform child0900));
                            c.newBones.Add(Helpers.GetChild(child0900, 0, out Transform child09000));
                            c.newBones.Add(Helpers.GetChild(child09000, 0, out Transform child090000));
                            c.newBones.Add(Helpers.GetChild(child090000, 0, out Transform child0900000));
                            c.newBones.Add(Helpers.GetChild(child0, 11, out Transform child011));
                            c.newBones.Add(Helpers.GetChild(child011, 0, out Transform child0110));
                            c.newBones.Add(Helpers.GetChild(child0110, 0, out Transform child01100));
                            c.newBones.Add(Helpers.GetChild(child01100, 0, out Transform child011000));
                            c.newBones.Add(Helpers.GetChild(child011000, 0, out Transform child0110000));
                            c.newBones.Add(Helpers.GetChild(child0110000, 0, out Transform child01100000));
                            c.newBones.Add(Helpers.GetChild(child0, 13, out Transform child013));
                            c.newBones.Add(Helpers.GetChild(child013, 0, out Transform child0130));
                            c.newBones.Add(Helpers.GetChild(child0130, 0, out Transform child01300));
                            c.newBones.Add(Helpers.GetChild(child01300, 0, out Transform child013000));
                            c.newBones.Add(Helpers.GetChild(child013000, 0, out Transform child0130000));
                            c.newBones.Add(Helpers.GetChild(child0130000, 0, out Transform child01300000));
                            c.newBones.Add(Helpers.GetChild(child0, 15, out Transform child015));
                            c.newBones.Add(Helpers.GetChild(child015, 0, out Transform child0150));
                            c.newBones.Add(Helpers.GetChild(child0150, 0, out Transform child01500));
                            c.newBones.Add(Helpers.GetChild(child01500, 0, out Transform child015000));
                            c.newBones.Add(Helpers.GetChild(child015000, 0, out Transform child0150000));
                            c.newBones.Add(Helpers.GetChild(child0150000, 0, out Transform child01500000));
                            // The even-numbered children 2 to 14 of child 0 come only after all
                            // the odd ones, each again adding six bones. This order, not the
                            // sibling order, is what ends up in newBones.
                            c.newBones.Add(Helpers.GetChild(child0, 2, out Transform child02));
                            c.newBones.Add(Helpers.GetChild(child02, 0, out Transform child020));
                            c.newBones.Add(Helpers.GetChild(child020, 0, out Transform child0200));
                            c.newBones.Add(Helpers.GetChild(child0200, 0, out Transform child02000));
                            c.newBones.Add(Helpers.GetChild(child02000, 0, out Transform child020000));
                            c.newBones.Add(Helpers.GetChild(child020000, 0, out Transform child0200000));
                            c.newBones.Add(Helpers.GetChild(child0, 4, out Transform child04));
                            c.newBones.Add(Helpers.GetChild(child04, 0, out Transform child040));
                            c.newBones.Add(Helpers.GetChild(child040, 0, out Transform child0400));
                            c.newBones.Add(Helpers.GetChild(child0400, 0, out Transform child04000));
                            c.newBones.Add(Helpers.GetChild(child04000, 0, out Transform child040000));
                            c.newBones.Add(Helpers.GetChild(child040000, 0, out Transform child0400000));
                            c.newBones.Add(Helpers.GetChild(child0, 6, out Transform child06));
                            c.newBones.Add(Helpers.GetChild(child06, 0, out Transform child060));
                            c.newBones.Add(Helpers.GetChild(child060, 0, out Transform child0600));
                            c.newBones.Add(Helpers.GetChild(child0600, 0, out Transform child06000));
                            c.newBones.Add(Helpers.GetChild(child06000, 0, out Transform child060000));
                            c.newBones.Add(Helpers.GetChild(child060000, 0, out Transform child0600000));
                            c.newBones.Add(Helpers.GetChild(child0, 8, out Transform child08));
                            c.newBones.Add(Helpers.GetChild(child08, 0, out Transform child080));
                            c.newBones.Add(Helpers.GetChild(child080, 0, out Transform child0800));
                            c.newBones.Add(Helpers.GetChild(child0800, 0, out Transform child08000));
                            c.newBones.Add(Helpers.GetChild(child08000, 0, out Transform child080000));
                            c.newBones.Add(Helpers.GetChild(child080000, 0, out Transform child0800000));
                            // child0_10 is child 0's child at sibling index 10. The underscore
                            // keeps the two-digit index apart, so child0_100 means index 10, then
                            // index 0, not 0, 1, 0, 0.
                            c.newBones.Add(Helpers.GetChild(child0, 10, out Transform child0_10));
                            c.newBones.Add(Helpers.GetChild(child0_10, 0, out Transform child0_100));
                            c.newBones.Add(Helpers.GetChild(child0_100, 0, out Transform child0_1000));
                            c.newBones.Add(Helpers.GetChild(child0_1000, 0, out Transform child0_10000));
                            c.newBones.Add(Helpers.GetChild(child0_10000, 0, out Transform child0_100000));
                            c.newBones.Add(Helpers.GetChild(child0_100000, 0, out Transform child0_1000000));
                            c.newBones.Add(Helpers.GetChild(child0, 12, out Transform child012));
                            c.newBones.Add(Helpers.GetChild(child012, 0, out Transform child0120));
                            c.newBones.Add(Helpers.GetChild(child0120, 0, out Transform child01200));
                            c.newBones.Add(Helpers.GetChild(child01200, 0, out Transform child012000));
                            c.newBones.Add(Helpers.GetChild(child012000, 0, out Transform child0120000));
                            c.newBones.Add(Helpers.GetChild(child0120000, 0, out Transform child01200000));
                            c.newBones.Add(Helpers.GetChild(child0, 14, out Transform child014));
                            c.newBones.Add(Helpers.GetChild(child014, 0, out Transform child0140));
                            c.newBones.Add(Helpers.GetChild(child0140, 0, out Transform child01400));
                            c.newBones.Add(Helpers.GetChild(child01400, 0, out Transform child014000));
                            c.newBones.Add(Helpers.GetChild(child014000, 0, out Transform child0140000));
                            c.newBones.Add(Helpers.GetChild(child0140000, 0, out Transform child01400000));
                            // The root's second child heads a single chain sixteen bones deep,
                            // which closes the list. In total this configuration adds 114 bones:
                            // the root, child 0, the chain of six below it, fifteen branches of
                            // six, and this chain of sixteen.
                            c.newBones.Add(Helpers.GetChild(child, 1, out Transform child1));
                            c.newBones.Add(Helpers.GetChild(child1, 0, out Transform child10));
                            c.newBones.Add(Helpers.GetChild(child10, 0, out Transform child100));
                            c.newBones.Add(Helpers.GetChild(child100, 0, out Transform child1000));
                            c.newBones.Add(Helpers.GetChild(child1000, 0, out Transform child10000));
                            c.newBones.Add(Helpers.GetChild(child10000, 0, out Transform child100000));
                            c.newBones.Add(Helpers.GetChild(child100000, 0, out Transform child1000000));
                            c.newBones.Add(Helpers.GetChild(child1000000, 0, out Transform child10000000));
                            c.newBones.Add(Helpers.GetChild(child10000000, 0, out Transform child100000000));
                            c.newBones.Add(Helpers.GetChild(child100000000, 0, out Transform child1000000000));
                            c.newBones.Add(Helpers.GetChild(child1000000000, 0, out Transform child10000000000));
                            c.newBones.Add(Helpers.GetChild(child10000000000, 0, out Transform child100000000000));
                            c.newBones.Add(Helpers.GetChild(child100000000000, 0, out Transform child1000000000000));
                            c.newBones.Add(Helpers.GetChild(child1000000000000, 0, out Transform child10000000000000));
                            c.newBones.Add(Helpers.GetChild(child10000000000000, 0, out Transform child100000000000000));
                            c.newBones.Add(Helpers.GetChild(child100000000000000, 0, out Transform child1000000000000000));
                        }),
                    },
                    new SkinDefParams.GameObjectActivation {
                        gameObject = Helpers.ThrowIfNull(2, "There is no renderer at path \"HuntressArmature/ROOT/base/stomach/chest/head\"", mdl.transform.Find("HuntressArmature/ROOT/base/stomach/chest/head")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = true,
                        localPosition = new Vector3(-0.0002017246f, 0.06302617f, -0.03521122f),
                        localRotation = new Vector3(343.9922f, 0.04377631f, 0.3050429f),
                        localScale = new Vector3(1, 1, 0.9999999f),
                        prefab = Helpers.WithComponent(Helpers.WithComponent(Helpers.ClonePrefab(assetBundle.LoadAsset<GameObject>("Assets/SkinAssets/SeiaHuntress/Prefabs/HeadAdditions.prefab")), (InsertBones c) => {
                            // Head prefab. Here afterPath equals the head bone the prefab is
                            // attached to.
                            c.rendererPaths.AddRange(skinnedRendererPaths);
                            c.afterPath = "HuntressArmature/ROOT/base/stomach/chest/head";
                            Transform child = c.transform;
                            c.newBones.Add(child);
                            c.newBones.Add(Helpers.GetChild(child, 0, out Transform child0));
                            c.newBones.Add(Helpers.GetChild(child0, 0, out Transform child00));
                            c.newBones.Add(Helpers.GetChild(child, 1, out Transform child1));
                            c.newBones.Add(Helpers.GetChild(child1, 0, out Transform child10));
                            // Root child 4 and its chain of five below are walked before children
                            // 2 and 3, so the list order again differs from the sibling order.
                            c.newBones.Add(Helpers.GetChild(child, 4, out Transform child4));
                            c.newBones.Add(Helpers.GetChild(child4, 0, out Transform child40));
                            c.newBones.Add(Helpers.GetChild(child40, 0, out Transform child400));
                            c.newBones.Add(Helpers.GetChild(child400, 0, out Transform child4000));
                            c.newBones.Add(Helpers.GetChild(child4000, 0, out Transform child40000));
                            c.newBones.Add(Helpers.GetChild(child40000, 0, out Transform child400000));
                            // Root child 2 heads three chains: its own line down to depth ten (ten
                            // bones), then its children 1 and 2 with nine bones each.
                            c.newBones.Add(Helpers.GetChild(child, 2, out Transform child2));
                            c.newBones.Add(Helpers.GetChild(child2, 0, out Transform child20));
                            c.newBones.Add(Helpers.GetChild(child20, 0, out Transform child200));
                            c.newBones.Add(Helpers.GetChild(child200, 0, out Transform child2000));
                            c.newBones.Add(Helpers.GetChild(child2000, 0, out Transform child20000));
                            c.newBones.Add(Helpers.GetChild(child20000, 0, out Transform child200000));
                            c.newBones.Add(Helpers.GetChild(child200000, 0, out Transform child2000000));
                            c.newBones.Add(Helpers.GetChild(child2000000, 0, out Transform child20000000));
                            c.newBones.Add(Helpers.GetChild(child20000000, 0, out Transform child200000000));
                            c.newBones.Add(Helpers.GetChild(child200000000, 0, out Transform child2000000000));
                            c.newBones.Add(Helpers.GetChild(child2, 1, out Transform child21));
                            c.newBones.Add(Helpers.GetChild(child21, 0, out Transform child210));
                            c.newBones.Add(Helpers.GetChild(child210, 0, out Transform child2100));
                            c.newBones.Add(Helpers.GetChild(child2100, 0, out Transform child21000));
                            c.newBones.Add(Helpers.GetChild(child21000, 0, out Transform child210000));
                            c.newBones.Add(Helpers.GetChild(child210000, 0, out Transform child2100000));
                            c.newBones.Add(Helpers.GetChild(child2100000, 0, out Transform child21000000));
                            c.newBones.Add(Helpers.GetChild(child21000000, 0, out Transform child210000000));
                            c.newBones.Add(Helpers.GetChild(child210000000, 0, out Transform child2100000000));
                            c.newBones.Add(Helpers.GetChild(child2, 2, out Transform child22));
                            c.newBones.Add(Helpers.GetChild(child22, 0, out Transform child220));
                            c.newBones.Add(Helpers.GetChild(child220, 0, out Transform child2200));
                            c.newBones.Add(Helpers.GetChild(child2200, 0, out Transform child22000));
                            c.newBones.Add(Helpers.GetChild(child22000, 0, out Transform child220000));
                            c.newBones.Add(Helpers.GetChild(child220000, 0, out Transform child2200000));
                            c.newBones.Add(Helpers.GetChild(child2200000, 0, out Transform child22000000));
                            c.newBones.Add(Helpers.GetChild(child22000000, 0, out Transform child220000000));
                            c.newBones.Add(Helpers.GetChild(child220000000, 0, out Transform child2200000000));
                            // Root child 3 adds a chain of five, its child 1 a chain of four, and
                            // its child 2 just two. That brings this configuration to 50 bones.
                            c.newBones.Add(Helpers.GetChild(child, 3, out Transform child3));
                            c.newBones.Add(Helpers.GetChild(child3, 0, out Transform child30));
                            c.newBones.Add(Helpers.GetChild(child30, 0, out Transform child300));
                            c.newBones.Add(Helpers.GetChild(child300, 0, out Transform child3000));
                            c.newBones.Add(Helpers.GetChild(child3000, 0, out Transform child30000));
                            c.newBones.Add(Helpers.GetChild(child3, 1, out Transform child31));
                            c.newBones.Add(Helpers.GetChild(child31, 0, out Transform child310));
                            c.newBones.Add(Helpers.GetChild(child310, 0, out Transform child3100));
                            c.newBones.Add(Helpers.GetChild(child3100, 0, out Transform child31000));
                            c.newBones.Add(Helpers.GetChild(child3, 2, out Transform child32));
                            c.newBones.Add(Helpers.GetChild(child32, 0, out Transform child320));
                        }), (AddDynamicColliders c) => {
                            // path2 points at StomachAdditions under the stomach bone, which is
                            // the name of the prefab the first activation spawns there. Keep this
                            // path in step with that prefab and with the stomach activation.
                            c.pathPairs.Add(new PathPair(){path1 = "hairback", path2="HuntressArmature/ROOT/base/stomach/StomachAdditions"});
                        }),
                    },
                    new SkinDefParams.GameObjectActivation {
                        gameObject = Helpers.ThrowIfNull(3, "There is no renderer at path \"HuntressArmature/ROOT/base/stomach/chest/upper_arm.l/lower_arm.l/hand.l\"", mdl.transform.Find("HuntressArmature/ROOT/base/stomach/chest/upper_arm.l/lower_arm.l/hand.l")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = true,
                        localPosition = new Vector3(-0.00537337f, -0.01406237f, 0.03941642f),
                        localRotation = new Vector3(0.9112015f, 75.93992f, 346.8893f),
                        localScale = new Vector3(0.9999999f, 0.9999999f, 0.9999998f),
                        prefab = Helpers.WithComponent(Helpers.ClonePrefab(assetBundle.LoadAsset<GameObject>("Assets/SkinAssets/SeiaHuntress/Prefabs/HandLAdditions.prefab")), (InsertBones c) => {
                            // Left-hand prefab. afterPath is the left hand's second thumb bone.
                            // Root child 1 has five branches, indices 0 to 4: the first adds six
                            // bones counting child 1 itself, and the other four add five each.
                            // Root child 0 then adds a chain of nine, and its child 1 a chain of
                            // seven, for 43 bones in total.
                            c.rendererPaths.AddRange(skinnedRendererPaths);
                            c.afterPath = "HuntressArmature/ROOT/base/stomach/chest/upper_arm.l/lower_arm.l/hand.l/thumb.1.l/thumb.2.l";
                            Transform child = c.transform;
                            c.newBones.Add(child);
                            c.newBones.Add(Helpers.GetChild(child, 1, out Transform child1));
                            c.newBones.Add(Helpers.GetChild(child1, 0, out Transform child10));
                            c.newBones.Add(Helpers.GetChild(child10, 0, out Transform child100));
                            c.newBones.Add(Helpers.GetChild(child100, 0, out Transform child1000));
                            c.newBones.Add(Helpers.GetChild(child1000, 0, out Transform child10000));
                            c.newBones.Add(Helpers.GetChild(child10000, 0, out Transform child100000));
                            c.newBones.Add(Helpers.GetChild(child1, 1, out Transform child11));
                            c.newBones.Add(Helpers.GetChild(child11, 0, out Transform child110));
                            c.newBones.Add(Helpers.GetChild(child110, 0, out Transform child1100));
                            c.newBones.Add(Helpers.GetChild(child1100, 0, out Transform child11000));
                            c.newBones.Add(Helpers.GetChild(child11000, 0, out Transform child110000));
                            c.newBones.Add(Helpers.GetChild(child1, 2, out Transform child12));
                            c.newBones.Add(Helpers.GetChild(child12, 0, out Transform child120));
                            c.newBones.Add(Helpers.GetChild(child120, 0, out Transform child1200));
                            c.newBones.Add(Helpers.GetChild(child1200, 0, out Transform child12000));
                            c.newBones.Add(Helpers.GetChild(child12000, 0, out Transform child120000));
                            c.newBones.Add(Helpers.GetChild(child1, 3, out Transform child13));
                            c.newBones.Add(Helpers.GetChild(child13, 0, out Transform child130));
                            c.newBones.Add(Helpers.GetChild(child130, 0, out Transform child1300));
                            c.newBones.Add(Helpers.GetChild(child1300, 0, out Transform child13000));
                            c.newBones.Add(Helpers.GetChild(child13000, 0, out Transform child130000));
                            c.newBones.Add(Helpers.GetChild(child1, 4, out Transform child14));
                            c.newBones.Add(Helpers.GetChild(child14, 0, out Transform child140));
                            c.newBones.Add(Helpers.GetChild(child140, 0, out Transform child1400));
                            c.newBones.Add(Helpers.GetChild(child1400, 0, out Transform child14000));
                            c.newBones.Add(Helpers.GetChild(child14000, 0, out Transform child140000));
                            c.newBones.Add(Helpers.GetChild(child, 0, out Transform child0));
                            c.newBones.Add(Helpers.GetChild(child0, 0, out Transform child00));
                            c.newBones.Add(Helpers.GetChild(child00, 0, out Transform child000));
                            c.newBones.Add(Helpers.GetChild(child000, 0, out Transform child0000));
                            c.newBones.Add(Helpers.GetChild(child0000, 0, out Transform child00000));
                            c.newBones.Add(Helpers.GetChild(child00000, 0, out Transform child000000));
                            c.newBones.Add(Helpers.GetChild(child000000, 0, out Transform child0000000));
                            c.newBones.Add(Helpers.GetChild(child0000000, 0, out Transform child00000000));
                            c.newBones.Add(Helpers.GetChild(child00000000, 0, out Transform child000000000));
                            c.newBones.Add(Helpers.GetChild(child0, 1, out Transform child01));
                            c.newBones.Add(Helpers.GetChild(child01, 0, out Transform child010));
                            c.newBones.Add(Helpers.GetChild(child010, 0, out Transform child0100));
                            c.newBones.Add(Helpers.GetChild(child0100, 0, out Transform child01000));
                            c.newBones.Add(Helpers.GetChild(child01000, 0, out Transform child010000));
                            c.newBones.Add(Helpers.GetChild(child010000, 0, out Transform child0100000));
                            c.newBones.Add(Helpers.GetChild(child0100000, 0, out Transform child01000000));
                        }),
                    },
                    new SkinDefParams.GameObjectActivation {
                        gameObject = Helpers.ThrowIfNull(4, "There is no renderer at path \"HuntressArmature/ROOT/base/stomach/chest/upper_arm.r/lower_arm.r/hand.r\"", mdl.transform.Find("HuntressArmature/ROOT/base/stomach/chest/upper_arm.r/lower_arm.r/hand.r")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = true,
                        localPosition = new Vector3(0.009442981f, -0.02429008f, 0.03450457f),
                        localRotation = new Vector3(7.880761f, 287.4842f, 16.36396f),
                        localScale = new Vector3(1, 1, 1),
                        prefab = Helpers.WithComponent(Helpers.ClonePrefab(assetBundle.LoadAsset<GameObject>("Assets/SkinAssets/SeiaHuntress/Prefabs/HandRAdditions.prefab")), (InsertBones c) => {
                            // Walks the same bones in the same order as the left hand, so it also
                            // adds 43 bones. Only the target hand, the afterPath on the right
                            // thumb and the placement values differ.
                            c.rendererPaths.AddRange(skinnedRendererPaths);
                            c.afterPath = "HuntressArmature/ROOT/base/stomach/chest/upper_arm.r/lower_arm.r/hand.r/thumb.1.r/thumb.2.r";
                            Transform child = c.transform;
                            c.newBones.Add(child);
                            c.newBones.Add(Helpers.GetChild(child, 1, out Transform child1));
                            c.newBones.Add(Helpers.GetChild(child1, 0, out Transform child10));
                            c.newBones.Add(Helpers.GetChild(child10, 0, out Transform child100));
                            c.newBones.Add(Helpers.GetChild(child100, 0, out Transform child1000));
                            c.newBones.Add(Helpers.GetChild(child1000, 0, out Transform child10000));
                            c.newBones.Add(Helpers.GetChild(child10000, 0, out Transform child100000));
                            c.newBones.Add(Helpers.GetChild(child1, 1, out Transform child11));
                            c.newBones.Add(Helpers.GetChild(child11, 0, out Transform child110));
                            c.newBones.Add(Helpers.GetChild(child110, 0, out Transform child1100));
                            c.newBones.Add(Helpers.GetChild(child1100, 0, out Transform child11000));
                            c.newBones.Add(Helpers.GetChild(child11000, 0, out Transform child110000));
                            c.newBones.Add(Helpers.GetChild(child1, 2, out Transform child12));
                            c.newBones.Add(Helpers.GetChild(child12, 0, out Transform child120));
                            c.newBones.Add(Helpers.GetChild(child120, 0, out Transform child1200));
                            c.newBones.Add(Helpers.GetChild(child1200, 0, out Transform child12000));
                            c.newBones.Add(Helpers.GetChild(child12000, 0, out Transform child120000));
                            c.newBones.Add(Helpers.GetChild(child1, 3, out Transform child13));
                            c.newBones.Add(Helpers.GetChild(child13, 0, out Transform child130));
                            c.newBones.Add(Helpers.GetChild(child130, 0, out Transform child1300));
                            c.newBones.Add(Helpers.GetChild(child1300, 0, out Transform child13000));
                            c.newBones.Add(Helpers.GetChild(child13000, 0, out Transform child130000));
                            c.newBones.Add(Helpers.GetChild(child1, 4, out Transform child14));
                            c.newBones.Add(Helpers.GetChild(child14, 0, out Transform child140));
                            c.newBones.Add(Helpers.GetChild(child140, 0, out Transform child1400));
                            c.newBones.Add(Helpers.GetChild(child1400, 0, out Transform child14000));
                            c.newBones.Add(Helpers.GetChild(child14000, 0, out Transform child140000));
                            c.newBones.Add(Helpers.GetChild(child, 0, out Transform child0));
                            c.newBones.Add(Helpers.GetChild(child0, 0, out Transform child00));
                            c.newBones.Add(Helpers.GetChild(child00, 0, out Transform child000));
                            c.newBones.Add(Helpers.GetChild(child000, 0, out Transform child0000));
                            c.newBones.Add(Helpers.GetChild(child0000, 0, out Transform child00000));
                            c.newBones.Add(Helpers.GetChild(child00000, 0, out Transform child000000));
                            c.newBones.Add(Helpers.GetChild(child000000, 0, out Transform child0000000));
                            c.newBones.Add(Helpers.GetChild(child0000000, 0, out Transform child00000000));
                            c.newBones.Add(Helpers.GetChild(child00000000, 0, out Transform child000000000));
                            c.newBones.Add(Helpers.GetChild(child0, 1, out Transform child01));
                            c.newBones.Add(Helpers.GetChild(child01, 0, out Transform child010));
                            c.newBones.Add(Helpers.GetChild(child010, 0, out Transform child0100));
                            c.newBones.Add(Helpers.GetChild(child0100, 0, out Transform child01000));
                            c.newBones.Add(Helpers.GetChild(child01000, 0, out Transform child010000));
                            c.newBones.Add(Helpers.GetChild(child010000, 0, out Transform child0100000));
                            c.newBones.Add(Helpers.GetChild(child0100000, 0, out Transform child01000000));
                        }),
                    },
                };
            });

            // These three lists are set to empty arrays, so the skin defines no light, minion skin
            // or projectile ghost replacements.
            Helpers.TryCatchThrow("Light Infos", () => {
                skinParams.lightReplacements = new CharacterModel.LightInfo[] {
                };
            });

            Helpers.TryCatchThrow("Minion Skin Replacements", () => {
                skinParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[] {
                };
            });

            Helpers.TryCatchThrow("Projectile Ghost Replacements", () => {
                skinParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[] {
                };
            });
            // The returned SkinDef is not yet attached to anything. The caller appends it to the
            // controller's skins and records it.
            return skin;
        }
        #endregion

        #region Lobby Skins
        /// <summary>
        /// Called once the lobby skin has been appended to the display prefab's controller. It
        /// stores that skin in slot 1 of skins.
        /// </summary>
        static void HuntressBodyDefSeiaHuntressLobbySkinAdded(SkinDef skinDef, GameObject displayPrefab) {
            skins[1] = skinDef;
        }
        #endregion

        #region Body Skin Lists
        /// <summary>
        /// Adds the skin first to the body model used in runs, then to the survivor's lobby display
        /// model, each in its own try block. An early return inside the first block (missing
        /// ModelLocator or controller) ends the whole method, so the lobby skin is skipped as well.
        /// An exception caught there is logged, and the lobby part still runs. If the body prefab
        /// is missing, neither skin is added and both slots of skins stay null.
        /// </summary>
        static void AddHuntressBodyDefSeiaHuntressSkin() {
            string bodyName = "HuntressBody";
            string skinName = "DefSeiaHuntress";
            // Looked up by body name. The check below uses Unity's object truth test, which treats
            // a missing or destroyed object like null.
            GameObject body = BodyCatalog.FindBodyPrefab(bodyName);
            if (!body) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                return;
            }

            try {
                ModelLocator modelLocator = body.GetComponent<ModelLocator>();
                if (!modelLocator) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // The skin is built on the model object under the body, not on the body prefab
                // itself. The ternary keeps the controller lookup from running when there is no
                // model object.
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;
                if (!skinController) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                SkinDef skin = CreateHuntressBodyDefSeiaHuntressSkin(model, skinController);
                // Grows the controller's skins array by one and stores the new skin in the last
                // slot. For example, with 4 existing skins the array becomes length 5 and the new
                // skin goes to index 4. Array.Resize swaps in a new array, which is written back
                // through ref to the controller's field.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                HuntressBodyDefSeiaHuntressSkinAdded(skin, body);
            } catch (FieldException e) {
                ElementException inner = e.InnerException as ElementException;
                if(inner != null) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {inner.Index}");
                    InstanceLogger.LogWarning(inner.Message);
                    InstanceLogger.LogError(e.InnerException);
                }else {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                    InstanceLogger.LogError(e.InnerException);
                }
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }

            try {
                // The survivor is matched by reference on its bodyPrefab. FirstOrDefault gives
                // null when no survivor uses this body, and that case is logged and ends the
                // method.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == body);
                if (!survivorDef) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because SurvivorDef doesn't exist");
                    return;
                }

                GameObject displayPrefab = survivorDef.displayPrefab;
                // The display controller may sit on any child of the display prefab, so the search
                // includes children. The model passed to the builder is the controller's own
                // object, so renderer names and bone paths are resolved from there.
                ModelSkinController skinController = displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!skinController) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                GameObject model = skinController.gameObject;
                SkinDef skin = CreateHuntressBodyDefSeiaHuntressSkin(model, skinController);
                // Same append as for the body: the display controller's array grows by one and the
                // lobby skin takes the last slot.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                HuntressBodyDefSeiaHuntressLobbySkinAdded(skin, displayPrefab);
            } catch (FieldException e) {
                ElementException inner = e.InnerException as ElementException;
                if (inner != null) {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {inner.Index}");
                    InstanceLogger.LogWarning(inner.Message);
                    InstanceLogger.LogError(e.InnerException);
                } else {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                    InstanceLogger.LogError(e.InnerException);
                }
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" lobby skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }
        #endregion
    }
}
