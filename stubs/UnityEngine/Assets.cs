// Stand-in for the engine's assets and their loading: materials, shaders, sprites, meshes with
// blend shapes, renderers, AssetBundle (the project's placeholder bundles are plain text, one asset
// a line: "<type> <name> [blend shape names | (child hierarchy)]", '#' starting a comment line) and
// Addressables.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Shader has no public constructor, so shaders come from Shader.Find or loaded assets,
    /// but this stub can be created with new.
    /// </summary>
    public class Shader : Object
    {
    }

    /// <summary>
    /// Unity's Material can only be constructed from a shader or another material, but this stub
    /// has a parameterless constructor and leaves shader null.
    /// </summary>
    public class Material : Object
    {
        public Shader shader;
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        internal string[] blendShapeNames = new string[0];

        public int blendShapeCount => blendShapeNames.Length;

        public int GetBlendShapeIndex(string blendShapeName) => Array.IndexOf(blendShapeNames, blendShapeName);
    }

    public class Light : Component
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Rendering.ShadowCastingMode shadowCastingMode;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        private float[] blendShapeWeights = new float[0];

        public float GetBlendShapeWeight(int index) => index < blendShapeWeights.Length ? blendShapeWeights[index] : 0;

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0 || index >= sharedMesh.blendShapeCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index), $"{sharedMesh.name} has no blend shape {index}");
            }
            if (index >= blendShapeWeights.Length)
            {
                Array.Resize(ref blendShapeWeights, sharedMesh.blendShapeCount);
            }
            blendShapeWeights[index] = value;
        }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
            {
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 2 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    string name = Path.GetFileNameWithoutExtension(parts[1].Replace('\\', '/'));
                    string rest = parts.Length > 2 ? parts[2] : "";
                    int position = 0;
                    Object asset;
                    switch (parts[0])
                    {
                        case "Material": asset = new Material(); break;
                        case "Sprite": asset = new Sprite(); break;
                        case "Mesh": asset = new Mesh { blendShapeNames = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) }; break;
                        case "GameObject": asset = ReadHierarchy(name, rest, ref position); break;
                        default: throw new InvalidDataException($"Unknown asset type {parts[0]}");
                    }
                    asset.name = name;
                    bundle.assets[parts[1]] = asset;
                }
            }
            return bundle;
        }

        // "name(child child(grandchild))": the children follow their parent in brackets.
        private static GameObject ReadHierarchy(string name, string text, ref int position)
        {
            var gameObject = new GameObject(name);
            if (position < text.Length && text[position] == '(')
            {
                position++;
                while (text[position] != ')')
                {
                    if (text[position] == ' ')
                    {
                        position++;
                        continue;
                    }
                    int start = position;
                    while (" ()".IndexOf(text[position]) < 0)
                    {
                        position++;
                    }
                    ReadHierarchy(text.Substring(start, position - start), text, ref position).transform.SetParent(gameObject.transform);
                }
                position++;
            }
            return gameObject;
        }

        /// <summary>
        /// The key is the path exactly as the bundle line wrote it, while the asset's name drops
        /// folder and extension; Unity's LoadAsset also finds an asset by its bare name.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? asset as T : null;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        internal static readonly Dictionary<object, Object> registered = new Dictionary<object, Object>();

        /// <summary>
        /// The handle holds its result at once, with none of Addressables' background loading, and
        /// an unregistered key or another asset type gives null.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new AsyncOperationHandle<T>(registered.TryGetValue(key, out Object asset) ? asset as T : null);
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        internal AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion() => result;
    }
}
