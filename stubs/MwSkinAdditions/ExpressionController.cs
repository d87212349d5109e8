// Stand-in for MwSkinAdditions' facial expressions. One animation plays per layer. A new one takes
// the layer when it is free, when its priority is higher, or when it is equal and the current one
// has played its requiredPlayTime. Its weight rises 0 to 100 over fadeInSeconds, holds until
// exitFadeInSeconds after its start (infinite: holds), then falls over fadeInSeconds and frees the
// layer. Idle sets play while their predicate holds and fade when it stops. The blink plays every
// few seconds unless an animation with affectOverlapings is playing.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace MwSkinAdditions
{
    public class BlendShapeAnimation
    {
        public readonly string skinnedMeshRendererName;
        public readonly string blendShapeKey;
        public readonly int layer;
        public readonly int priority;
        public readonly float requiredPlayTime;
        public readonly float exitFadeInSeconds;
        public readonly float fadeInSeconds;
        public readonly bool affectOverlapings;

        public BlendShapeAnimation(string skinnedMeshRendererName, string blendShapeKey, int layer, int priority, float requiredPlayTime, float exitFadeInSeconds, float fadeInSeconds, bool affectOverlapings)
        {
            this.skinnedMeshRendererName = skinnedMeshRendererName;
            this.blendShapeKey = blendShapeKey;
            this.layer = layer;
            this.priority = priority;
            this.requiredPlayTime = requiredPlayTime;
            this.exitFadeInSeconds = exitFadeInSeconds;
            this.fadeInSeconds = fadeInSeconds;
            this.affectOverlapings = affectOverlapings;
        }
    }

    public class BlinkBlendShapeAnimation : BlendShapeAnimation
    {
        public BlinkBlendShapeAnimation(string skinnedMeshRendererName, string blendShapeKey, int layer, int priority, float requiredPlayTime, float exitFadeInSeconds, float fadeInSeconds, bool affectOverlapings)
            : base(skinnedMeshRendererName, blendShapeKey, layer, priority, requiredPlayTime, exitFadeInSeconds, fadeInSeconds, affectOverlapings)
        {
        }
    }

    public class IdleAnimation
    {
        public readonly BlendShapeAnimation[] animations;
        public readonly Func<ExpressionController, bool> inputPredicate;

        public IdleAnimation(BlendShapeAnimation[] animations, Func<ExpressionController, bool> inputPredicate)
        {
            this.animations = animations;
            this.inputPredicate = inputPredicate;
        }
    }

    public class ExpressionController : MonoBehaviour
    {
        public CharacterBody characterBody;
        internal Transform model;
        internal BlinkBlendShapeAnimation[] blinkAnimations;
        internal IdleAnimation[] idleAnimations;
        private readonly Dictionary<int, Playing> layers = new Dictionary<int, Playing>();
        private float nextBlink;

        private class Playing
        {
            public BlendShapeAnimation animation;
            public float start, fallStart;
        }

        public bool TryPlayAnimation(BlendShapeAnimation animation)
        {
            if (layers.TryGetValue(animation.layer, out Playing current))
            {
                int priority = current.animation.priority;
                if (animation.priority < priority || animation.priority == priority && Time.time - current.start < current.animation.requiredPlayTime)
                {
                    return false;
                }
                BlendShapes.Set(model, current.animation.skinnedMeshRendererName, current.animation.blendShapeKey, 0);
            }
            layers[animation.layer] = new Playing
            {
                animation = animation,
                start = Time.time,
                fallStart = Time.time + Math.Max(animation.fadeInSeconds, animation.exitFadeInSeconds)
            };
            return true;
        }

        private void Start()
        {
            nextBlink = Time.time + UnityEngine.Random.Range(2f, 6f);
        }

        private void Update()
        {
            foreach (IdleAnimation idle in idleAnimations)
            {
                bool holds = idle.inputPredicate(this);
                foreach (BlendShapeAnimation animation in idle.animations)
                {
                    layers.TryGetValue(animation.layer, out Playing current);
                    if (holds && current?.animation != animation)
                    {
                        TryPlayAnimation(animation);
                    }
                    else if (!holds && current?.animation == animation && current.fallStart > Time.time)
                    {
                        current.fallStart = Time.time;
                    }
                }
            }
            if (Time.time >= nextBlink)
            {
                nextBlink = Time.time + UnityEngine.Random.Range(2f, 6f);
                if (!layers.Values.Any(playing => playing.animation.affectOverlapings))
                {
                    foreach (BlinkBlendShapeAnimation blink in blinkAnimations)
                    {
                        TryPlayAnimation(blink);
                    }
                }
            }
            foreach (Playing playing in layers.Values.ToList())
            {
                BlendShapeAnimation animation = playing.animation;
                float rise = animation.fadeInSeconds > 0 ? (Time.time - playing.start) / animation.fadeInSeconds : 1;
                float fall = Time.time <= playing.fallStart ? 1 : animation.fadeInSeconds > 0 ? 1 - (Time.time - playing.fallStart) / animation.fadeInSeconds : 0;
                float weight = Math.Max(0, Math.Min(1, Math.Min(rise, fall)));
                BlendShapes.Set(model, animation.skinnedMeshRendererName, animation.blendShapeKey, 100 * weight);
                if (weight <= 0 && Time.time > playing.fallStart)
                {
                    layers.Remove(animation.layer);
                }
            }
        }
    }
}
