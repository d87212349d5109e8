/*
 * Assigns the skin's per-bone adjustments to the options object of the given eventSub. There are
 * seven entries, and each pairs an armature path under HuntressArmature with a scale offset and a
 * position offset. The left and right arm chains use the same scales. The right upper arm is split
 * into two entries by context, so that the Model context gets no position offset.
 */
using MwSkinAdditions;
using UnityEngine;

namespace SeiaHuntress
{
    /// <summary>
    /// Holds only the setup method and keeps no state of its own.
    /// </summary>
    public static class BoneTransformations
    {
        /// <summary>
        /// Replaces whatever array options.boneTransformations already held rather than appending
        /// to it.
        /// </summary>
        public static void Init(EventSub eventSub)
        {
            var options = eventSub.options;

            // Vector3.one * 0.74f is the uniform (0.74, 0.74, 0.74), while (1, 1.19, 1) changes
            // only the y component. The left upper arm offset (-0.0238, 0.081, -0.089) mirrors the
            // right one (0.0238, 0.081, 0.089) by negating x and z. The two right upper arm
            // entries are complementary: ~TransformContexts.Model selects every flag except Model
            // and carries the offset, and the second entry covers Model alone with Vector3.zero.
            options.boneTransformations = new[]
            {
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.l",
                    scaleOffset:    Vector3.one * 0.74f,
                    positionOffset: new Vector3(-0.0238f, 0.081f, -0.089f),
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.l/lower_arm.l",
                    scaleOffset:    new Vector3(1f, 1.19f, 1f),
                    positionOffset: Vector3.zero,
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.l/lower_arm.l/hand.l",
                    scaleOffset:    Vector3.one * 0.78f,
                    positionOffset: Vector3.zero,
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.r",
                    scaleOffset:    Vector3.one * 0.74f,
                    positionOffset: new Vector3(0.0238f, 0.081f, 0.089f),
                    contexts:       ~TransformContexts.Model,
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.r",
                    scaleOffset:    Vector3.one * 0.74f,
                    positionOffset: Vector3.zero,
                    contexts:       TransformContexts.Model,
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.r/lower_arm.r",
                    scaleOffset:    new Vector3(1f, 1.19f, 1f),
                    positionOffset: Vector3.zero,
                    description:    null
                ),
                new BoneTransformation(
                    bonePath:       "HuntressArmature/ROOT/base/stomach/chest/upper_arm.r/lower_arm.r/hand.r",
                    scaleOffset:    Vector3.one * 0.78f,
                    positionOffset: Vector3.zero,
                    description:    null
                )
            };
        }
    }
}
