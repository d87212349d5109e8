// Stand-in for MwSkinAdditions' corrective blend shapes. The rule, applied every frame:
// d = bone.localRotation * comparisonDirection, the bone's comparison axis in its parent's space.
// SegmentCorrection with minimumDirection and maximumDirection:
//     angle = min + (max - min) * A(d, minimumDirection) / (A(d, minimumDirection) + A(d, maximumDirection)),
//     A being the angle between two directions in degrees: min at minimumDirection, max at maximumDirection.
// SegmentCorrection with directionX and directionZ:
//     angle = atan2(d . comparisonDirection, d . directionZ) in degrees: d's angle about directionX,
//     0 along directionZ, rising toward comparisonDirection.
// weight = 100 * (angle - min) / (max - min), clamped to 0..100, on blendShapeKey.
// DuoCorrection: both children set their own shapes, and its own shape takes the smaller of the two.
using System;
using System.Linq;
using UnityEngine;

namespace MwSkinAdditions
{
    public class CorrectiveBlendShape
    {
        public readonly string skinnedMeshRendererName;
        public readonly string boneName;
        public readonly string blendShapeKey;
        public readonly CorrectionMethod correctionMethod;

        public CorrectiveBlendShape(string skinnedMeshRendererName, string blendShapeKey, CorrectionMethod correctionMethod, string boneName = null)
        {
            this.skinnedMeshRendererName = skinnedMeshRendererName;
            this.boneName = boneName;
            this.blendShapeKey = blendShapeKey;
            this.correctionMethod = correctionMethod;
        }

        internal float Apply(Transform model)
        {
            float weight = correctionMethod.Weight(model, this);
            BlendShapes.Set(model, skinnedMeshRendererName, blendShapeKey, weight);
            return weight;
        }

        public abstract class CorrectionMethod
        {
            internal abstract float Weight(Transform model, CorrectiveBlendShape shape);
        }

        public class SegmentCorrection : CorrectionMethod
        {
            private readonly float min, max;
            private readonly Vector3 comparisonDirection;
            private readonly Vector3? minimumDirection, maximumDirection, directionZ;

            // Given either minimumDirection and maximumDirection, or directionX and directionZ. The
            // angle turns about directionX, so only directionZ enters the rule.
            public SegmentCorrection(float min, float max, Vector3 comparisonDirection, Vector3? minimumDirection = null, Vector3? maximumDirection = null, Vector3? directionX = null, Vector3? directionZ = null)
            {
                this.min = min;
                this.max = max;
                this.comparisonDirection = comparisonDirection;
                this.minimumDirection = minimumDirection;
                this.maximumDirection = maximumDirection;
                this.directionZ = directionZ;
            }

            internal override float Weight(Transform model, CorrectiveBlendShape shape)
            {
                Vector3 d = model.Find(shape.boneName).localRotation * comparisonDirection;
                float angle;
                if (directionZ.HasValue)
                {
                    angle = (float)(Math.Atan2(Vector3.Dot(d, comparisonDirection), Vector3.Dot(d, directionZ.Value)) * 180 / Math.PI);
                }
                else
                {
                    float fromMinimum = Vector3.Angle(d, minimumDirection.Value), fromMaximum = Vector3.Angle(d, maximumDirection.Value);
                    angle = min + (max - min) * fromMinimum / (fromMinimum + fromMaximum);
                }
                return Math.Max(0, Math.Min(100, 100 * (angle - min) / (max - min)));
            }
        }

        public class DuoCorrection : CorrectionMethod
        {
            private readonly CorrectiveBlendShape first, second;

            public DuoCorrection(CorrectiveBlendShape first, CorrectiveBlendShape second)
            {
                this.first = first;
                this.second = second;
            }

            internal override float Weight(Transform model, CorrectiveBlendShape shape) => Math.Min(first.Apply(model), second.Apply(model));
        }
    }

    internal class CorrectiveBlendShapeDriver : MonoBehaviour
    {
        internal CorrectiveBlendShape[] shapes;

        private void Update()
        {
            foreach (CorrectiveBlendShape shape in shapes)
            {
                shape.Apply(transform);
            }
        }
    }

    internal static class BlendShapes
    {
        // Sets the weight of the named blend shape on the named skinned renderer below the model.
        internal static void Set(Transform model, string rendererName, string blendShapeKey, float weight)
        {
            SkinnedMeshRenderer renderer = model.GetComponentsInChildren<SkinnedMeshRenderer>(true).First(r => r.name == rendererName);
            renderer.SetBlendShapeWeight(renderer.sharedMesh.GetBlendShapeIndex(blendShapeKey), weight);
        }
    }
}
