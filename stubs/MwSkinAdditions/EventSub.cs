// Stand-in for the skin behaviour library MwSkinAdditions: EventSub applies a skin's options to
// each model that takes on one of skinDefs and passes on the game's events for bodies wearing one.
using System;
using System.Linq;
using RoR2;
using UnityEngine;

namespace MwSkinAdditions
{
    public class Options
    {
        public BlinkBlendShapeAnimation[] blinkAnimations = new BlinkBlendShapeAnimation[0];
        public IdleAnimation[] conditionalIdleAnimations = new IdleAnimation[0];
        public bool useAnimations;
        public BoneTransformation[] boneTransformations = new BoneTransformation[0];
        public CorrectiveBlendShape[] correctiveBlendShapes = new CorrectiveBlendShape[0];
    }

    public class EventSub
    {
        public Options options = new Options();
        public SkinDef[] skinDefs = new SkinDef[0];

        public event Action<GameObject, DamageReport> TakeDamage;
        public event Action<GameObject> Death;
        public event Action<GameObject> ShrineFailure;
        public event Action<GameObject> HoldoutZoneCharged;
        public event Action<GameObject> LevelUp;
        public event Action<GameObject> MithrixDefeat;
        public event Action<GameObject, ItemIndex> GetItem;
        public event Action<GameObject, float> Heal;

        public void Init()
        {
            ModelSkinController.onSkinApplied += OnSkinApplied;
            GlobalEventManager.onServerDamageDealt += report => Raise(report.victimBody, body => TakeDamage?.Invoke(body, report));
            GlobalEventManager.onCharacterDeathGlobal += report => Raise(report.victimBody, body => Death?.Invoke(body));
            GlobalEventManager.onShrineOfChanceFailed += activator => Raise(activator, body => ShrineFailure?.Invoke(body));
            GlobalEventManager.onHoldoutZoneCharged += () => RaiseForAlive(body => HoldoutZoneCharged?.Invoke(body));
            GlobalEventManager.onCharacterLevelUp += characterBody => Raise(characterBody, body => LevelUp?.Invoke(body));
            GlobalEventManager.onMithrixDefeated += () => RaiseForAlive(body => MithrixDefeat?.Invoke(body));
            GlobalEventManager.onItemGiven += (characterBody, item) => Raise(characterBody, body => GetItem?.Invoke(body, item));
            GlobalEventManager.onCharacterHealed += (characterBody, amount) => Raise(characterBody, body => Heal?.Invoke(body, amount));
        }

        private void Raise(CharacterBody characterBody, Action<GameObject> raise)
        {
            SkinDef worn = SkinCatalog.FindSkinsForBody(characterBody.bodyIndex).ElementAtOrDefault(characterBody.skinIndex);
            if (worn && skinDefs.Contains(worn))
            {
                raise(characterBody.gameObject);
            }
        }

        private void RaiseForAlive(Action<GameObject> raise)
        {
            foreach (CharacterBody characterBody in CharacterBody.instancesList.ToArray())
            {
                Raise(characterBody, raise);
            }
        }

        // A body's model in a run takes the Model context, a lobby mannequin the Lobby context.
        private void OnSkinApplied(GameObject model, SkinDef skin)
        {
            if (!skinDefs.Contains(skin))
            {
                return;
            }
            CharacterBody body = model.GetComponent<CharacterModel>().body;
            TransformContexts context = body ? TransformContexts.Model : TransformContexts.Lobby;
            foreach (BoneTransformation transformation in options.boneTransformations.Where(t => (t.contexts & context) != 0))
            {
                Transform bone = model.transform.Find(transformation.bonePath);
                bone.localScale = Vector3.Scale(bone.localScale, transformation.scaleOffset);
                bone.localPosition += transformation.positionOffset;
            }
            model.AddComponent<CorrectiveBlendShapeDriver>().shapes = options.correctiveBlendShapes;
            if (options.useAnimations)
            {
                var controller = (body ? body.gameObject : model.transform.root.gameObject).AddComponent<ExpressionController>();
                controller.characterBody = body;
                controller.model = model.transform;
                controller.blinkAnimations = options.blinkAnimations;
                controller.idleAnimations = options.conditionalIdleAnimations;
            }
        }
    }

    [Flags]
    public enum TransformContexts
    {
        Model = 1,
        Lobby = 2
    }

    // The bone's local scale is multiplied by scaleOffset per axis and positionOffset is added to
    // its local position, on models in the given contexts.
    public class BoneTransformation
    {
        public readonly string bonePath;
        public readonly Vector3 scaleOffset;
        public readonly Vector3 positionOffset;
        public readonly TransformContexts contexts;
        public readonly string description;

        public BoneTransformation(string bonePath, Vector3 scaleOffset, Vector3 positionOffset, TransformContexts contexts = TransformContexts.Model | TransformContexts.Lobby, string description = null)
        {
            this.bonePath = bonePath;
            this.scaleOffset = scaleOffset;
            this.positionOffset = positionOffset;
            this.contexts = contexts;
            this.description = description;
        }
    }
}
