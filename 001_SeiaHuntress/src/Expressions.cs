/*
 * Configures facial expressions for the HuntressMesh renderer and reacts to gameplay events with
 * timed blend-shape animations. Init fills the shared options with one blink animation and two
 * idle sets, each gated by a predicate evaluated against an ExpressionController. It then enables
 * animations and attaches the handlers to the eventSub events. Every handler looks up the
 * ExpressionController on the event's body and, when one is found, submits one animation each on
 * layers 0, 1 and 2 through TryPlayAnimation. Events raised before Init has run reach none of
 * these handlers, because the subscriptions are made only there.
 */
using MwSkinAdditions;
using RoR2;
using UnityEngine;

namespace SeiaHuntress
{
    /// <summary>
    /// Has no fields, so every reaction builds its BlendShapeAnimation objects anew from literals
    /// each time an event fires.
    /// </summary>
    public static class Expressions
    {
        /// <summary>
        /// Fills the option arrays first and subscribes the handlers afterwards.
        /// </summary>
        public static void Init(EventSub eventSub)
        {
            // The same eventSub.options object receives the bone and corrective arrays from the
            // other Init methods; this method writes only the expression-related fields.
            var options = eventSub.options;
            // The blink runs on layer -1, apart from the layers 0 to 2 used by every other
            // animation here. It has a 0.1 second fade-in, an equal required play time and a zero
            // exit fade.
            options.blinkAnimations = new[]
            {
                new BlinkBlendShapeAnimation(
                    skinnedMeshRendererName:    "HuntressMesh",
                    blendShapeKey:              "LowBlink",
                    layer:                      -1,
                    priority:                   0,
                    requiredPlayTime:           0.1f,
                    exitFadeInSeconds:          0f,
                    fadeInSeconds:              0.1f,
                    affectOverlapings:          false)
            };

            // The combat set uses priority -2 and the low-health set uses -1, both below the
            // priority 0 of the event reactions. Both sets use an infinite exitFadeInSeconds. In
            // combat at low health both predicates hold, and both sets then name layers 1 and 2,
            // with the low-health set carrying the higher of the two priorities.
            options.conditionalIdleAnimations = new[]
            {
                new IdleAnimation(
                    animations: new[]
                    {
                        new BlendShapeAnimation(
                            skinnedMeshRendererName:    "HuntressMesh",
                            blendShapeKey:              "BrowAngry",
                            layer:                      1,
                            priority:                   -2,
                            requiredPlayTime:           0.3f,
                            exitFadeInSeconds:          float.PositiveInfinity,
                            fadeInSeconds:              0.3f,
                            affectOverlapings:          false),
                        new BlendShapeAnimation(
                            skinnedMeshRendererName:    "HuntressMesh",
                            blendShapeKey:              "MouthMinorGrimace",
                            layer:                      2,
                            priority:                   -2,
                            requiredPlayTime:           0.3f,
                            exitFadeInSeconds:          float.PositiveInfinity,
                            fadeInSeconds:              0.3f,
                            affectOverlapings:          false)
                    },
                    inputPredicate: InCombat),
                new IdleAnimation(
                    animations: new[]
                    {
                        new BlendShapeAnimation(
                            skinnedMeshRendererName:    "HuntressMesh",
                            blendShapeKey:              "EyesInjured",
                            layer:                      0,
                            priority:                   -1,
                            requiredPlayTime:           0.3f,
                            exitFadeInSeconds:          float.PositiveInfinity,
                            fadeInSeconds:              0.3f,
                            affectOverlapings:          true),
                        new BlendShapeAnimation(
                            skinnedMeshRendererName:    "HuntressMesh",
                            blendShapeKey:              "BrowLower",
                            layer:                      1,
                            priority:                   -1,
                            requiredPlayTime:           0.3f,
                            exitFadeInSeconds:          float.PositiveInfinity,
                            fadeInSeconds:              0.3f,
                            affectOverlapings:          false),
                        new BlendShapeAnimation(
                            skinnedMeshRendererName:    "HuntressMesh",
                            blendShapeKey:              "MouthMinorGrimace",
                            layer:                      2,
                            priority:                   -1,
                            requiredPlayTime:           0.3f,
                            exitFadeInSeconds:          float.PositiveInfinity,
                            fadeInSeconds:              0.3f,
                            affectOverlapings:          false)
                    },
                    inputPredicate: LowHealth)
            };

            // Turns on the animation flag of the shared options alongside the arrays assigned
            // above.
            options.useAnimations = true;

            // Each handler's parameters follow its event. Damage passes a DamageReport, item
            // pickups pass an ItemIndex and heals pass the amount as a float, while the other
            // events pass only the body GameObject.
            eventSub.TakeDamage           += ExpressionOnHit;
            eventSub.Death                += ExpressionOnDeath;
            eventSub.ShrineFailure        += ExpressionOnShrineFailure;
            // HoldoutZoneCharged, LevelUp and MithrixDefeat share one handler, so changing that
            // reaction changes it for all three events.
            eventSub.HoldoutZoneCharged   += ExpressionOnHoldoutOnLevelOnMithrix;
            eventSub.LevelUp              += ExpressionOnHoldoutOnLevelOnMithrix;
            eventSub.MithrixDefeat        += ExpressionOnHoldoutOnLevelOnMithrix;
            eventSub.GetItem              += ExpressionOnItem;
            eventSub.Heal                 += ExpressionOnHeavyHeal;
        }

        /// <summary>
        /// Predicate for the low-health idle set. The implicit Unity bool checks on characterBody
        /// and healthComponent are false for missing or destroyed objects, so a controller without
        /// a live body or health component yields false. The threshold is inclusive: a
        /// combinedHealthFraction of exactly 0.25 counts as low, and 0.26 does not.
        /// </summary>
        private static bool LowHealth(ExpressionController expressionController)
        {        
            var characterBody = expressionController.characterBody;
            if (characterBody && characterBody.healthComponent)
            {
                return characterBody.healthComponent.combinedHealthFraction <= 0.25f;
            }

            return false;
        } 
        /// <summary>
        /// Predicate for the combat idle set. It returns the inverse of outOfCombat, and returns
        /// false when there is no live body, so the combat set never plays without one.
        /// </summary>
        private static bool InCombat(ExpressionController expressionController)
        {
            var characterBody = expressionController.characterBody;
            if (characterBody)
            {
                return !characterBody.outOfCombat;
            }

            return false;

        }

        /// <summary>
        /// Reaction to taking damage: three brief animations at priority 0, each with 0.05 seconds
        /// of required play, a 0.2 second fade-in and a 0.3 second exit fade.
        /// </summary>
        private static void ExpressionOnHit(GameObject body, DamageReport damageReport)
        {
            // GameObject.TryGetComponent returns false when the body has no ExpressionController,
            // so such bodies are skipped without error. The same guard opens every handler below.
            if (body.TryGetComponent(out ExpressionController expressionController))
            {
                // Layer 0 sets affectOverlapings to true here. Layers 1 and 2 set it to false in
                // every animation in this file.
                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "HighBlink",
                    layer: 0,
                    priority: 0,
                    requiredPlayTime: 0.05f,
                    exitFadeInSeconds: 0.3f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: true));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "BrowAngry",
                    layer: 1,
                    priority: 0,
                    requiredPlayTime: 0.05f,
                    exitFadeInSeconds: 0.3f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthHurt",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.05f,
                    exitFadeInSeconds: 0.3f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));
            }

        }

        /// <summary>
        /// Reaction to death. All three animations use an infinite exitFadeInSeconds, the same
        /// value the idle sets use. Layers 0 and 2 get priority 2 and layer 1 gets 0. Layer 0 also
        /// has zero required play time, against 0.2 seconds for the others.
        /// </summary>
        private static void ExpressionOnDeath(GameObject body)
        {
            if (body.TryGetComponent(out ExpressionController expressionController))
            {
                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "EyesDead",
                    layer: 0,
                    priority: 2,
                    requiredPlayTime: 0,
                    exitFadeInSeconds: float.PositiveInfinity,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: true));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "BrowLower",
                    layer: 1,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: float.PositiveInfinity,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "Mouth▲",
                    layer: 2,
                    priority: 2,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: float.PositiveInfinity,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

            }
        }

        /// <summary>
        /// Reaction to a failed shrine. All three animations run at priority 0, with 0.2 seconds of
        /// required play and fade-in and a 1 second exit fade. Layer 0 keeps affectOverlapings
        /// false, as the holdout reaction does.
        /// </summary>
        private static void ExpressionOnShrineFailure(GameObject body)
        {
            if (body.TryGetComponent(out ExpressionController expressionController))
            {
                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "EyesUnamused",
                    layer: 0,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "BrowsLower",
                    layer: 1,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthFrown",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));
            }
        }

        /// <summary>
        /// Shared reaction for a charged holdout zone, a level-up and a Mithrix defeat. Layer 0
        /// starts at once, with zero fade-in and zero required play, and has a 1.3 second exit
        /// fade. Layers 1 and 2 fade in over 0.2 seconds and exit over 1 second.
        /// </summary>
        private static void ExpressionOnHoldoutOnLevelOnMithrix(GameObject body)
        {
            if (body.TryGetComponent(out ExpressionController expressionController))
            {
                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "EyesPlus",
                    layer: 0,
                    priority: 0,
                    requiredPlayTime: 0,
                    exitFadeInSeconds: 1.3f,
                    fadeInSeconds: 0f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "BrowRaise",
                    layer: 1,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthOwO",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));
            }
        }

        /// <summary>
        /// Chooses between two sets by the tier of the picked-up item. The Tier3 branch returns
        /// early, so only one set is submitted per pickup.
        /// </summary>
        private static void ExpressionOnItem(GameObject body, ItemIndex itemIndex)
        {
            if (body.TryGetComponent(out ExpressionController expressionController))
            {
                // The null-conditional turns a missing ItemDef into a null tier, and comparing
                // null with Tier3 is false. An index with no ItemDef therefore falls through to
                // the default set.
                if (ItemCatalog.GetItemDef(itemIndex)?.tier == ItemTier.Tier3)
                {
                    // Layer 0 starts immediately and exits over 1.2 seconds, slightly longer than
                    // the 1 second used on layers 1 and 2.
                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                        skinnedMeshRendererName: "HuntressMesh",
                        blendShapeKey: "EyesBewildered",
                        layer: 0,
                        priority: 0,
                        requiredPlayTime: 0,
                        exitFadeInSeconds: 1.2f,
                        fadeInSeconds: 0f,
                        affectOverlapings: true));

                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                        skinnedMeshRendererName: "HuntressMesh",
                        blendShapeKey: "BrowAngryLow",
                        layer: 1,
                        priority: 0,
                        requiredPlayTime: 0.2f,
                        exitFadeInSeconds: 1f,
                        fadeInSeconds: 0.2f,
                        affectOverlapings: false));

                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthOwOOpen",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));
                    
                    return;
                }

                // Default set for every tier other than Tier3, including items with no ItemDef.
                // All three animations use 0.2 seconds of fade-in and required play and a 1 second
                // exit fade.
                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "HighBlinkHalf",
                    layer: 0,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: true));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "BrowRaise",
                    layer: 1,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

                expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthSmile",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));

            }
        }

        /// <summary>
        /// Reaction to a large heal, gated on two ratios. Example: with fullHealth 100 and
        /// fullCombinedHealth 150, the first test passes because 100 &gt;= 90; a heal of 40 then
        /// plays the set, and a heal of 39 does not. With fullCombinedHealth 200, the first test
        /// fails at 100 &gt;= 120, so no heal amount triggers the set.
        /// </summary>
        private static void ExpressionOnHeavyHeal(GameObject body, float amount)
        {
            // Needs both an ExpressionController and a HealthComponent on the same GameObject; if
            // either is absent, nothing plays.
            if (body.TryGetComponent(out ExpressionController expressionController) && body.TryGetComponent(out HealthComponent healthComponent))
            {
                if (healthComponent && healthComponent.fullHealth>= 0.6f* healthComponent.fullCombinedHealth && amount>= 0.4f*healthComponent.fullHealth)
                {
                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                        skinnedMeshRendererName: "HuntressMesh",
                        blendShapeKey: "EyesApologetic",
                        layer: 0,
                        priority: 0,
                        requiredPlayTime: 0,
                        exitFadeInSeconds: 1.2f,
                        fadeInSeconds: 0f,
                        affectOverlapings: true));

                    // The brow needs only 0.05 seconds of play and exits over 1.15 seconds. The
                    // eyes exit over 1.2 seconds and the mouth over 1 second, so each layer has
                    // its own exit value.
                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                        skinnedMeshRendererName: "HuntressMesh",
                        blendShapeKey: "BrowsSadLow",
                        layer: 1,
                        priority: 0,
                        requiredPlayTime: 0.05f,
                        exitFadeInSeconds: 1.15f,
                        fadeInSeconds: 0.2f,
                        affectOverlapings: false));

                    // MouthOwO is also used by the holdout reaction, with the same 0.2 second
                    // required play, 0.2 second fade-in and 1 second exit.
                    expressionController.TryPlayAnimation(new BlendShapeAnimation(
                    skinnedMeshRendererName: "HuntressMesh",
                    blendShapeKey: "MouthOwO",
                    layer: 2,
                    priority: 0,
                    requiredPlayTime: 0.2f,
                    exitFadeInSeconds: 1f,
                    fadeInSeconds: 0.2f,
                    affectOverlapings: false));
                }
            }
        }
    }
}
