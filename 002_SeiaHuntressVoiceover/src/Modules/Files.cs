/*
 * Keeps the plugin info handed over at startup and builds paths relative to the folder holding the
 * plugin's assembly. Init must run before assemblyDir or GetPathToFile is used, because both read
 * PluginInfo.
 */
using System.IO;
using BepInEx;
using RoR2;
using UnityEngine;

namespace SeiaHuntressVoiceover.Modules
{
    public static class Files
    {
        public static PluginInfo PluginInfo;

        internal static string assemblyDir
        {
            get
            {
                return Path.GetDirectoryName(PluginInfo.Location);
            }
        }

        internal static void Init(PluginInfo info)
        {
            PluginInfo = info;
        }

        internal static string GetPathToFile(string folderName, string fileName)
        {
            return Path.Combine(assemblyDir, folderName, fileName);
        }
    }
}
