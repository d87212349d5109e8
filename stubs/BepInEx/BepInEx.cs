// Stand-in for the mod loader (BepInEx): plugin attributes, BaseUnityPlugin, the Chainloader that
// loads the plugins folder, and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is dropped in this stub. BepInEx parses it and exposes it as the Version
        /// property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        /// <summary>
        /// Both arguments are dropped in this stub, so Start loads plugins in path order. BepInEx
        /// instead orders plugins by these dependencies and skips one whose hard dependency is
        /// missing.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = Chainloader.PluginInfos[metadata.GUID];
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Chainloader.configFolder, metadata.GUID + ".cfg"));
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        internal static string configFolder;

        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        // Loads the plugins in the DLLs below <gameFolder>/BepInEx/plugins, each into a fresh load as
        // in a new game session, and the installed plugin classes that the host hands in.
        public static void Start(string gameFolder, params Type[] installedPlugins)
        {
            configFolder = Path.Combine(gameFolder, "BepInEx", "config");
            PluginInfos.Clear();
            var plugins = new List<(Type type, string location)>();
            foreach (string dll in Directory.GetFiles(Path.Combine(gameFolder, "BepInEx", "plugins"), "*.dll", SearchOption.AllDirectories).OrderBy(path => path))
            {
                plugins.AddRange(Assembly.Load(File.ReadAllBytes(dll)).GetTypes().Where(IsPlugin).Select(type => (type, dll)));
            }
            plugins.AddRange(installedPlugins.Select(type => (type, type.Assembly.Location)));
            foreach (var plugin in plugins)
            {
                PluginInfos[plugin.type.GetCustomAttribute<BepInPlugin>().GUID] = new PluginInfo { Location = plugin.location };
            }
            foreach (var plugin in plugins)
            {
                new GameObject(plugin.type.FullName).AddComponent(plugin.type);
            }
        }

        private static bool IsPlugin(Type type) => typeof(BaseUnityPlugin).IsAssignableFrom(type) && type.GetCustomAttribute<BepInPlugin>() != null;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
    }
}
