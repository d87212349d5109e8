// Stand-in for MwSkinAdditions' prefab components. They work on the instance that a skin spawns on
// a model (in Start, once the model holds all of the skin's instances), never on the prefab.
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace MwSkinAdditions
{
    // Inserts newBones into the bones of each skinned renderer at rendererPaths, right after the
    // afterPath bone. The paths lead down from the model.
    public class InsertBones : MonoBehaviour
    {
        public List<string> rendererPaths = new List<string>();
        public string afterPath;
        public List<Transform> newBones = new List<Transform>();

        private void Start()
        {
            Transform model = GetComponentInParent<CharacterModel>().transform;
            Transform after = model.Find(afterPath);
            foreach (string path in rendererPaths)
            {
                var renderer = model.Find(path).GetComponent<SkinnedMeshRenderer>();
                List<Transform> bones = renderer.bones.ToList();
                bones.InsertRange(bones.IndexOf(after) + 1, newBones);
                renderer.bones = bones.ToArray();
            }
        }
    }

    public class PathPair
    {
        public string path1;
        public string path2;
    }

    // Links the dynamic bone at path1 below this instance with the collider at path2 below the model.
    public class AddDynamicColliders : MonoBehaviour
    {
        public List<PathPair> pathPairs = new List<PathPair>();
        public readonly List<(Transform bone, Transform collider)> links = new List<(Transform, Transform)>();

        private void Start()
        {
            Transform model = GetComponentInParent<CharacterModel>().transform;
            foreach (PathPair pair in pathPairs)
            {
                Transform bone = transform.Find(pair.path1), collider = model.Find(pair.path2);
                if (bone && collider)
                {
                    links.Add((bone, collider));
                }
                else
                {
                    Debug.LogWarning($"AddDynamicColliders: nothing at \"{(bone ? pair.path2 : pair.path1)}\"");
                }
            }
        }
    }
}
