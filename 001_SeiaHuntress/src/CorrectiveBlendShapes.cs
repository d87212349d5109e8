/*
 * Registers corrective blend shapes for HuntressMesh that are driven by thigh bone orientation.
 * Two entries each map one thigh to a sideways correction key through a SegmentCorrection bounded
 * by explicit minimum and maximum directions. A third entry names no bone; it hands two nested
 * forward-correction entries, one per thigh, to a DuoCorrection that feeds the combined key. The
 * resulting array is assigned to the options of the given eventSub.
 */
using MwSkinAdditions;
using UnityEngine;
using static MwSkinAdditions.CorrectiveBlendShape;

namespace SeiaHuntress
{
    /// <summary>
    /// Holds only the setup method and keeps no state of its own.
    /// </summary>
    public static class CorrectiveBlendShapes
    {
        /// <summary>
        /// Overwrites options.correctiveBlendShapes with a fresh array, so nothing from an earlier
        /// assignment is kept. All five CorrectiveBlendShape constructions, outer and nested, name
        /// the same HuntressMesh renderer, so renaming that renderer means changing all five.
        /// </summary>
        public static void Init(EventSub eventSub)
        {
            // The same options object also receives bone and expression settings from the other
            // Init methods; each of them writes its own field.
            var options = eventSub.options;

            // SegmentCorrection and DuoCorrection are nested in CorrectiveBlendShape and can be
            // written unqualified because of the using static import. The side entries mirror each
            // other over -60 to 0 against Vector3.up: the right thigh runs from (0, -1, -1) to (1,
            // -1, -0.5), and the left from (-1, -1, -0.5) to (0, -1, -1). The nested forward
            // entries use the directionX/directionZ form over -65 to 30, with max named before
            // min, which named arguments allow.
            options.correctiveBlendShapes = new[]
            {
                new CorrectiveBlendShape(
                    skinnedMeshRendererName:
                        "HuntressMesh",
                    boneName:
                        "HuntressArmature/ROOT/base/pelvis/thigh.r",
                    blendShapeKey:
                        "RDressSidewaysCorrection",
                    correctionMethod:
                        new SegmentCorrection(
                            min:                -60f,
                            max:                0f,
                            minimumDirection:   new Vector3(0, -1, -1),
                            maximumDirection:   new Vector3(1, -1, -0.5f),
                            comparisonDirection:Vector3.up)
                ),
                new CorrectiveBlendShape(
                    skinnedMeshRendererName:
                        "HuntressMesh",
                    boneName:
                        "HuntressArmature/ROOT/base/pelvis/thigh.l",
                    blendShapeKey:
                        "LDressSidewaysCorrection",
                    correctionMethod:
                        new SegmentCorrection(
                            min:                -60f,
                            max:                0f,
                            minimumDirection:   new Vector3(-1, -1, -0.5f),
                            maximumDirection:   new Vector3(0, -1, -1),
                            comparisonDirection:Vector3.up)
                ),
                new CorrectiveBlendShape(
                    skinnedMeshRendererName:
                        "HuntressMesh",
                    blendShapeKey:
                        "DressForwardCombinedCorrection", 
                    correctionMethod:
                        new DuoCorrection(
                            new CorrectiveBlendShape(
                                skinnedMeshRendererName:
                                    "HuntressMesh",
                                boneName:
                                    "HuntressArmature/ROOT/base/pelvis/thigh.l",
                                blendShapeKey:
                                    "LDressForwardCorrection",
                                correctionMethod:
                                    new SegmentCorrection(
                                        max:        30,
                                        min:        -65,
                                        comparisonDirection: Vector3.up,
                                        directionX:           Vector3.right,
                                        directionZ:           Vector3.forward)
                            ),
                            new CorrectiveBlendShape(
                                skinnedMeshRendererName:
                                    "HuntressMesh",
                                boneName:
                                    "HuntressArmature/ROOT/base/pelvis/thigh.r",
                                blendShapeKey:
                                    "RDressForwardCorrection",
                                correctionMethod:
                                    new SegmentCorrection(
                                        max:        30,
                                        min:        -65,
                                        comparisonDirection: Vector3.up,
                                        directionX:           Vector3.right,
                                        directionZ:           Vector3.forward)
                            )))
                    
            };
        }
    }
}
