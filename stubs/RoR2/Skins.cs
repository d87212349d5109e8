// Stand-in for the game's skins (RoR2): SkinDef and its params, the models that wear them and
// ModelSkinController.ApplySkin.
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public SkinDefParams skinDefParams;
        public string nameToken;
        public GameObject rootObject;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public SkinDef[] baseSkins = new SkinDef[0];

        // The base skins first, then this skin's params. Renderers and objects are found on the
        // model by their path below rootObject.
        internal void Apply(GameObject model)
        {
            foreach (SkinDef baseSkin in baseSkins)
            {
                baseSkin.Apply(model);
            }
            foreach (CharacterModel.RendererInfo info in skinDefParams.rendererInfos)
            {
                Renderer renderer = OnModel(model, info.renderer).GetComponent<Renderer>();
                if (info.defaultMaterial)
                {
                    renderer.sharedMaterial = info.defaultMaterial;
                }
                renderer.shadowCastingMode = info.defaultShadowCastingMode;
            }
            foreach (SkinDefParams.MeshReplacement replacement in skinDefParams.meshReplacements)
            {
                if (replacement.mesh && OnModel(model, replacement.renderer).TryGetComponent(out SkinnedMeshRenderer renderer))
                {
                    renderer.sharedMesh = replacement.mesh;
                }
            }
            foreach (SkinDefParams.GameObjectActivation activation in skinDefParams.gameObjectActivations)
            {
                Transform target = OnModel(model, activation.gameObject.transform);
                if (activation.spawnPrefabOnModelObject)
                {
                    GameObject instance = Instantiate(activation.prefab, target);
                    instance.name = activation.prefab.name;
                    instance.transform.localPosition = activation.localPosition;
                    instance.transform.localEulerAngles = activation.localRotation;
                    instance.transform.localScale = activation.localScale;
                }
                else
                {
                    target.gameObject.SetActive(activation.shouldActivate);
                }
            }
        }

        private Transform OnModel(GameObject model, Component onRoot) => model.transform.Find(Util.BuildPrefabTransformPath(rootObject.transform, onRoot.transform));
    }

    public class SkinDefParams : ScriptableObject
    {
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public MeshReplacement[] meshReplacements = new MeshReplacement[0];
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
        public CharacterModel.LightInfo[] lightReplacements = new CharacterModel.LightInfo[0];
        public MinionSkinReplacement[] minionSkinReplacements = new MinionSkinReplacement[0];
        public ProjectileGhostReplacement[] projectileGhostReplacements = new ProjectileGhostReplacement[0];

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
            public bool spawnPrefabOnModelObject;
            public GameObject prefab;
            public Vector3 localPosition;
            public Vector3 localRotation;
            public Vector3 localScale;
        }

        /// <summary>
        /// This struct and the next are empty here, while the game's versions pair a minion body
        /// with the skin it takes and a projectile with its replacement ghost; nothing in this stub
        /// reads either array.
        /// </summary>
        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class CharacterModel : MonoBehaviour
    {
        // The body this model belongs to; none on a lobby display model.
        public CharacterBody body;

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public bool hideOnDeath;
            public bool ignoresMaterialOverrides;
        }

        /// <summary>
        /// Empty in this stub, while the game's LightInfo names a light and its default color;
        /// Apply here never reads lightReplacements, so a skin changes no lights.
        /// </summary>
        public struct LightInfo
        {
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        // Told which model took which skin.
        public static Action<GameObject, SkinDef> onSkinApplied;

        public SkinDef[] skins = new SkinDef[0];

        public void ApplySkin(int skinIndex)
        {
            skins[skinIndex].Apply(gameObject);
            onSkinApplied?.Invoke(gameObject, skins[skinIndex]);
        }
    }
}
