// Stand-in for the game's catalogs, content loading, language and utilities (RoR2,
// RoR2.ContentManagement).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MonoMod.RuntimeDetour.HookGen;
using RoR2.ContentManagement;
using UnityEngine;

namespace RoR2
{
    public static class RoR2Application
    {
        public static Action onLoad;
    }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        // Runs the callback once the resource is available, at once if it already is.
        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        internal void MakeAvailable()
        {
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public enum BodyIndex
    {
        None = -1
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();
        internal static GameObject[] bodyPrefabs = new GameObject[0];

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(bodyPrefabs, body => body.name == bodyName);
    }

    public static class SkinCatalog
    {
        internal static SkinDef[][] skinsByBody = new SkinDef[0][];

        public static SkinDef[] FindSkinsForBody(BodyIndex bodyIndex) =>
            (int)bodyIndex >= 0 && (int)bodyIndex < skinsByBody.Length ? skinsByBody[(int)bodyIndex] : new SkinDef[0];

        // Reads each body's skins from the ModelSkinController on its model.
        internal static void Init() => skinsByBody = BodyCatalog.bodyPrefabs
            .Select(body => body.GetComponentInChildren<ModelSkinController>(true)?.skins ?? new SkinDef[0]).ToArray();
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
    }

    public enum NetworkSoundEventIndex
    {
        Invalid = -1
    }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public uint akId;
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
    }

    public class Language
    {
        public static Language currentLanguage;

        private static readonly Dictionary<string, string> gameStrings = new Dictionary<string, string>
        {
            ["HUNTRESS_BODY_NAME"] = "Huntress",
            ["SKIN_HUNTRESS_DEFAULT"] = "Default",
            ["SKIN_HUNTRESS_ALT"] = "Arctic"
        };

        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // Hookable: the hooks added through HookEndpointManager run around the game's own body.
        public void LoadStrings() => HookEndpointManager.Run(typeof(Language).GetMethod(nameof(LoadStrings)), this, self =>
        {
            foreach (KeyValuePair<string, string> gameString in gameStrings)
            {
                self.strings[gameString.Key] = gameString.Value;
            }
        });

        public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

        public static string GetString(string token) => currentLanguage.strings.TryGetValue(token, out string value) ? value : token;
    }

    public static class Util
    {
        // The names from below root down to t, joined by '/'.
        public static string BuildPrefabTransformPath(Transform root, Transform t)
        {
            var names = new List<string>();
            for (; t && t != root; t = t.parent)
            {
                names.Insert(0, t.name);
            }
            return string.Join("/", names);
        }

        public static void PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);

        public static bool CheckRoll(float percentChance) => UnityEngine.Random.Range(0f, 100f) < percentChance;
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

        public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);

        public static CollectContentPackProvidersDelegate collectContentPackProviders;
        public static SurvivorDef[] survivorDefs = new SurvivorDef[0];
        public static NetworkSoundEventDef[] networkSoundEventDefs = new NetworkSoundEventDef[0];

        // Collects the providers, runs each one's three steps and gives every network sound event
        // its index and the sound engine's id of its name.
        internal static void LoadContentPacks()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack>();
            foreach (IContentPackProvider provider in providers)
            {
                var pack = new ContentPack();
                RunToEnd(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                RunToEnd(provider.GenerateContentPackAsync(new GetContentPackAsyncArgs { output = pack }));
                RunToEnd(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                packs.Add(pack);
            }
            networkSoundEventDefs = packs.SelectMany(pack => pack.networkSoundEventDefs).ToArray();
            for (int i = 0; i < networkSoundEventDefs.Length; i++)
            {
                networkSoundEventDefs[i].index = (NetworkSoundEventIndex)i;
                networkSoundEventDefs[i].akId = AkSoundEngine.GetIDFromString(networkSoundEventDefs[i].eventName);
            }
        }

        /// <summary>
        /// In this stub each step's enumerator is run to its end at once, unlike the game, which
        /// spreads content loading over frames.
        /// </summary>
        private static void RunToEnd(IEnumerator steps)
        {
            while (steps.MoveNext())
            {
            }
        }
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            dest.networkSoundEventDefs.Add(src.networkSoundEventDefs.ToArray());
        }
    }

    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> assets = new List<T>();

        public void Add(T[] newAssets) => assets.AddRange(newAssets);

        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentLoadStepArgs
    {
        public float progress;

        public void ReportProgress(float newProgress) => progress = newProgress;
    }

    public class LoadStaticContentAsyncArgs : ContentLoadStepArgs
    {
    }

    public class GetContentPackAsyncArgs : ContentLoadStepArgs
    {
        public ContentPack output;
    }

    public class FinalizeAsyncArgs : ContentLoadStepArgs
    {
    }
}
