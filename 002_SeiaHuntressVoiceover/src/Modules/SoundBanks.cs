/*
 * Reads the sound bank file beside the plugin assembly and registers its bytes with the sound API
 * once per process, so later Init calls return early. It depends on Files.Init having stored the
 * plugin info.
 */
using R2API;
using RoR2;
using System.IO;
using UnityEngine;

namespace SeiaHuntressVoiceover.Modules
{
    public static class SoundBanks
    {
        public static string SoundBankDirectory
        {
            get
            {
                return SeiaHuntressVoiceover.Modules.Files.assemblyDir;
            }
        }

        private static bool initialized = false;

        public static void Init()
        {
            if (initialized) return;
            // The flag is set before the file is opened, so a failed read is not retried by a
            // second call.
            initialized = true;

            using (Stream stream = new FileStream(Path.Combine(SoundBankDirectory, "SeiaHuntressVoiceoverSoundbank.bnk"), FileMode.Open))
            {
                byte[] soundBank = new byte[stream.Length];
                stream.Read(soundBank, 0, soundBank.Length);
                SoundAPI.SoundBanks.Add(soundBank);
            }
        }
    }
}
