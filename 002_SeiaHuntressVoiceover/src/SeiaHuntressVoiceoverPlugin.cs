/*
 * Plugin entry point that gives the Huntress skin named DefSeiaHuntress its voice lines. Awake
 * stores the plugin info, registers the content provider, loads the embedded asset bundle and the
 * sound bank, creates the network sound event defs and binds the config entries. Once the game has
 * loaded, OnLoad finds the skin, registers it with the voiceover library together with a
 * lobby-select callback, and applies the enable setting to the defs. Toggling that setting
 * rewrites every registered def in place, either blanking its id and event name or restoring the
 * saved ones.
 */
using BaseVoiceoverLib;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using RoR2;
using SeiaHuntressVoiceover.Components;
using SeiaHuntressVoiceover.Modules;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using RiskOfOptions.Options;
using RiskOfOptions;
using BepInEx.Logging;
using UnityEngine.AddressableAssets;

namespace SeiaHuntressVoiceover
{
    [BepInPlugin("com.Zalbetro.SeiaHuntressVoiceover", "SeiaHuntressVoiceover", "1.0.0")]
    [BepInDependency("com.bepis.r2api.sound")]
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
    //Voiceover Dependency
    [BepInDependency("com.Moffein.BaseVoiceoverLib")]

    public class SeiaHuntressVoiceoverPlugin : BaseUnityPlugin
    {
        public void Awake()
        {
            // Must come before SoundBanks.Init, which builds its file path from the assembly
            // folder stored here.
            SeiaHuntressVoiceover.Modules.Files.Init(Info);
            RoR2.RoR2Application.onLoad += OnLoad;

            // Registers the content provider, through whose pack the defs created by InitNSE reach
            // the game.
            new Content().Initialize();

            // The bundle comes from a resource embedded in this assembly, and the stream is
            // disposed once the bundle is loaded. The bundle stays in a static field for the mod
            // icon.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SeiaHuntressVoiceover.seiahuntressvoiceoverbundle"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            SoundBanks.Init();
            // Creates the defs and wraps each one in an NSEInfo, which saves the id and event name
            // the def carries at that moment.
            InitNSE();

            enableVoicelines = Config.Bind(new ConfigDefinition("Settings", "Enable Voicelines"), true, new ConfigDescription("Enable voicelines when using the Seia Huntress Skin."));
            // Any change of the toggle re-applies it to all wrapped defs at once.
            enableVoicelines.SettingChanged += EnableVoicelines_SettingChanged;

            btnTitle = Config.Bind(new ConfigDefinition("Keybinds", "Title"), KeyboardShortcut.Empty);
            btnHurt = Config.Bind(new ConfigDefinition("Keybinds", "Hurt"), KeyboardShortcut.Empty);
            btnShout = Config.Bind(new ConfigDefinition("Keybinds", "Shout"), KeyboardShortcut.Empty);
            btnThanks = Config.Bind(new ConfigDefinition("Keybinds", "Thanks"), KeyboardShortcut.Empty);
            btnBang = Config.Bind(new ConfigDefinition("Keybinds", "Bang"), KeyboardShortcut.Empty);
            btnRetire = Config.Bind(new ConfigDefinition("Keybinds", "Retire"), KeyboardShortcut.Empty);
            btnPointless = Config.Bind(new ConfigDefinition("Keybinds", "Pointless"), KeyboardShortcut.Empty);
            btnProtagonist = Config.Bind(new ConfigDefinition("Keybinds", "Protagonist"), KeyboardShortcut.Empty);
            btnEx1 = Config.Bind(new ConfigDefinition("Keybinds", "Ex 1"), KeyboardShortcut.Empty);
            btnEx2 = Config.Bind(new ConfigDefinition("Keybinds", "Ex 2"), KeyboardShortcut.Empty);
            btnEx3 = Config.Bind(new ConfigDefinition("Keybinds", "Ex 3"), KeyboardShortcut.Empty);
            btnExLv1 = Config.Bind(new ConfigDefinition("Keybinds", "Ex Level 1"), KeyboardShortcut.Empty);
            btnExLv2 = Config.Bind(new ConfigDefinition("Keybinds", "Ex Level 2"), KeyboardShortcut.Empty);
            btnExLv3 = Config.Bind(new ConfigDefinition("Keybinds", "Ex Level 3"), KeyboardShortcut.Empty);
            btnCommon = Config.Bind(new ConfigDefinition("Keybinds", "Common Skill"), KeyboardShortcut.Empty);

            // Risk of Options is a soft dependency, so its option types are touched only when that
            // plugin is loaded.
            if (Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions"))
            {
                RiskOfOptionsCompat();
            }
        }

        private void EnableVoicelines_SettingChanged(object sender, EventArgs e)
        {
            RefreshNSE();
        }

        /// <summary>
        /// Because this method is never inlined into Awake, the runtime needs the Risk of Options
        /// assembly only if this method actually runs. It also relies on assetBundle, which Awake
        /// loads beforehand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void RiskOfOptionsCompat()
        {
            ModSettingsManager.AddOption(new CheckBoxOption(enableVoicelines));

            ModSettingsManager.AddOption(new KeyBindOption(btnTitle));
            ModSettingsManager.AddOption(new KeyBindOption(btnHurt));
            ModSettingsManager.AddOption(new KeyBindOption(btnShout));
            ModSettingsManager.AddOption(new KeyBindOption(btnThanks));
            ModSettingsManager.AddOption(new KeyBindOption(btnBang));
            ModSettingsManager.AddOption(new KeyBindOption(btnRetire));
            ModSettingsManager.AddOption(new KeyBindOption(btnPointless));
            ModSettingsManager.AddOption(new KeyBindOption(btnProtagonist));
            ModSettingsManager.AddOption(new KeyBindOption(btnEx1));
            ModSettingsManager.AddOption(new KeyBindOption(btnEx2));
            ModSettingsManager.AddOption(new KeyBindOption(btnEx3));
            ModSettingsManager.AddOption(new KeyBindOption(btnExLv1));
            ModSettingsManager.AddOption(new KeyBindOption(btnExLv2));
            ModSettingsManager.AddOption(new KeyBindOption(btnExLv3));
            ModSettingsManager.AddOption(new KeyBindOption(btnCommon));

            ModSettingsManager.SetModIcon(assetBundle.LoadAsset<Sprite>("seia"));
        }

        /// <summary>
        /// Static, so at most one seasonal lobby line plays per game session. After that,
        /// selections fall back to the regular lines.
        /// </summary>
        public static bool playedSeasonalVoiceline = false;

        private void OnLoad()
        {
            SkinDef seiaHuntressSkinDef = null;
            // Scans only Huntress skins for the one named DefSeiaHuntress and stops at the first
            // match.
            SkinDef[] skindefs = SkinCatalog.FindSkinsForBody(BodyCatalog.FindBodyIndex("HuntressBody"));
            foreach (SkinDef skin in skindefs)
            {
                if (skin.name == "DefSeiaHuntress")
                {
                    seiaHuntressSkinDef = skin;
                    break;
                }
            }

            // Unity's bool check on the SkinDef is false when nothing matched, so in that case no
            // voiceover info is created.
            if (!seiaHuntressSkinDef)
            {
                UnityEngine.Debug.LogError("SeiaHuntressVoiceover: Seia Huntress SkinDef not found. Voicelines will not work!");
            }
            else
            {
                // Pairs the voiceover component type with the skin and the body name.
                // SeiaHuntressSelect is added to the info's select actions and receives a
                // mannequin object.
                VoiceoverInfo info = new VoiceoverInfo(typeof(SeiaHuntressVoiceoverComponent), seiaHuntressSkinDef, "HuntressBody");
                info.selectActions += SeiaHuntressSelect;
            }

            // Runs even when the skin is missing, so the current toggle is applied to every def
            // once loading is done.
            RefreshNSE();
        }

        private void SeiaHuntressSelect(GameObject mannequinObject)
        {
            // With voicelines off, no lobby sound plays at all, whether seasonal or regular.
            if (!enableVoicelines.Value) return;
            bool played = false;

            if (!playedSeasonalVoiceline)
            {
                // && binds tighter than ||, so this reads as (month 1, day 1) or (month 12, day
                // 31). For example, on month 12 day 31 the first pair fails and the second passes,
                // so the New Year line plays and the later branches are skipped.
                if (DateTime.Today.Month == 1 && DateTime.Today.Day == 1 || DateTime.Today.Month == 12 && DateTime.Today.Day == 31)
                {
                    Util.PlaySound("Play_SeiaHuntress_Lobby_Newyear", mannequinObject);
                    played = true;
                }
                else if (DateTime.Today.Month == 9 && DateTime.Today.Day == 29)
                {
                    Util.PlaySound("Play_SeiaHuntress_Lobby_bday", mannequinObject);
                    played = true;
                }
                else if (DateTime.Today.Month == 10 && (DateTime.Today.Day == 30 || DateTime.Today.Day == 31))
                {
                    Util.PlaySound("Play_SeiaHuntress_Lobby_Halloween", mannequinObject);
                    played = true;
                }
                else if (DateTime.Today.Month == 12 && (DateTime.Today.Day == 24 || DateTime.Today.Day == 25))
                {
                    Util.PlaySound("Play_SeiaHuntress_Lobby_xmas", mannequinObject);
                    played = true;
                }

                // The flag is set only when a seasonal line actually played, so on ordinary days
                // every selection keeps checking the calendar.
                if (played)
                {
                    playedSeasonalVoiceline = true;
                }
            }

            if (!played)
            {
                // CheckRoll takes a percent chance, so about 1 in 20 selections play the title
                // line instead of the lobby line.
                if (Util.CheckRoll(5))
                {
                    Util.PlaySound("Play_SeiaHuntress_Title", mannequinObject);
                }
                else
                {
                    Util.PlaySound("Play_SeiaHuntress_Lobby", mannequinObject);
                }
            }

        }

        #region Sounds
        /// <summary>
        /// Each def is stored on a static field of the voiceover component and registered through
        /// RegisterNSE. All of them must exist before Content copies its list into the pack.
        /// </summary>
        private void InitNSE()
        {
            SeiaHuntressVoiceoverComponent.nseTitle = RegisterNSE("Play_SeiaHuntress_Title");
            SeiaHuntressVoiceoverComponent.nseThanks = RegisterNSE("Play_SeiaHuntress_Thanks");
            SeiaHuntressVoiceoverComponent.nseShout = RegisterNSE("Play_SeiaHuntress_Shout");
            SeiaHuntressVoiceoverComponent.nseHurt = RegisterNSE("Play_SeiaHuntress_Hurt");
            SeiaHuntressVoiceoverComponent.nseBang = RegisterNSE("Play_SeiaHuntress_Bang");
            SeiaHuntressVoiceoverComponent.nseRetire = RegisterNSE("Play_SeiaHuntress_Retire");
            SeiaHuntressVoiceoverComponent.nsePointless = RegisterNSE("Play_SeiaHuntress_Pointless");
            SeiaHuntressVoiceoverComponent.nseProtagonist = RegisterNSE("Play_SeiaHuntress_TpStart_3");
            SeiaHuntressVoiceoverComponent.nseEx1 = RegisterNSE("Play_SeiaHuntress_Ex_1");
            SeiaHuntressVoiceoverComponent.nseEx2 = RegisterNSE("Play_SeiaHuntress_Ex_2");
            SeiaHuntressVoiceoverComponent.nseEx3 = RegisterNSE("Play_SeiaHuntress_Ex_3");
            SeiaHuntressVoiceoverComponent.nseExLv1 = RegisterNSE("Play_SeiaHuntress_Ex_Lv_1");
            SeiaHuntressVoiceoverComponent.nseExLv2 = RegisterNSE("Play_SeiaHuntress_Ex_Lv_2");
            SeiaHuntressVoiceoverComponent.nseExLv3 = RegisterNSE("Play_SeiaHuntress_Ex_Lv_3");
            SeiaHuntressVoiceoverComponent.nseCommon = RegisterNSE("Play_SeiaHuntress_Common");
        }

        /// <summary>
        /// The same def instance goes into the content list and into nseList, so NSEInfo's later
        /// edits change the def the game registered.
        /// </summary>
        private NetworkSoundEventDef RegisterNSE(string eventName)
        {
            NetworkSoundEventDef nse = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            nse.eventName = eventName;
            Content.networkSoundEventDefs.Add(nse);
            nseList.Add(new NSEInfo(nse));

            return nse;
        }

        /// <summary>
        /// Filled only by RegisterNSE, and walked by RefreshNSE to apply the toggle.
        /// </summary>
        public static List<NSEInfo> nseList = new List<NSEInfo>();
        /// <summary>
        /// Remembers the real id and event name of one def so they can be cleared and restored as
        /// the toggle changes.
        /// </summary>
        public class NSEInfo
        {
            public NetworkSoundEventDef nse = null;
            public uint akId = 0;
            public string eventName = String.Empty;

            /// <summary>
            /// Takes a snapshot of the def's values at creation. An akId of 0 here is filled in
            /// later by ValidateParams.
            /// </summary>
            public NSEInfo(NetworkSoundEventDef source)
            {
                nse = source;
                akId = source.akId;
                eventName = source.eventName;
            }

            /// <summary>
            /// Blanks the def itself, not the saved copy, so EnableSound can bring the values back.
            /// </summary>
            private void DisableSound()
            {
                nse.akId = 0;
                nse.eventName = string.Empty;
            }

            private void EnableSound()
            {
                nse.akId = akId;
                nse.eventName = eventName;
            }
            
            /// <summary>
            /// Saved values are captured before any disabling, so the first refresh stores the live
            /// ones, and non-zero saved values are not overwritten later by blanked ones. Example:
            /// a wrapper is created with akId 0 and the def later holds a real id. The first
            /// refresh with voicelines off saves that id and then sets the def's id to 0. Turning
            /// voicelines back on restores the saved id.
            /// </summary>
            public void ValidateParams()
            {
                //Store Bound Values
                if (akId == 0) akId = nse.akId;
                if (eventName == string.Empty) eventName = nse.eventName;

                //Rebind values
                if (!enableVoicelines.Value)
                {
                    DisableSound();
                }
                else
                {
                    EnableSound();
                }
            }
        }

        /// <summary>
        /// Called from OnLoad and on each change of the enable setting. Each wrapper reads the
        /// static enableVoicelines itself.
        /// </summary>
        public void RefreshNSE()
        {
            foreach (NSEInfo nse in nseList)
            {
                nse.ValidateParams();
            }
        }
        #endregion

        #region Config
        /// <summary>
        /// Static so that NSEInfo, a nested class with no plugin reference, can read it.
        /// </summary>
        public static ConfigEntry<bool> enableVoicelines;

        public static ConfigEntry<KeyboardShortcut> btnTitle;
        public static ConfigEntry<KeyboardShortcut> btnThanks;
        public static ConfigEntry<KeyboardShortcut> btnHurt;
        public static ConfigEntry<KeyboardShortcut> btnEx1;
        public static ConfigEntry<KeyboardShortcut> btnEx2;
        public static ConfigEntry<KeyboardShortcut> btnEx3;
        public static ConfigEntry<KeyboardShortcut> btnExLv1;
        public static ConfigEntry<KeyboardShortcut> btnExLv2;
        public static ConfigEntry<KeyboardShortcut> btnExLv3;
        public static ConfigEntry<KeyboardShortcut> btnCommon;
        public static ConfigEntry<KeyboardShortcut> btnPointless;
        public static ConfigEntry<KeyboardShortcut> btnProtagonist;
        public static ConfigEntry<KeyboardShortcut> btnShout;
        public static ConfigEntry<KeyboardShortcut> btnRetire;
        public static ConfigEntry<KeyboardShortcut> btnBang;
        #endregion

        public static AssetBundle assetBundle;
        /// <summary>
        /// Loaded synchronously: WaitForCompletion blocks until the Huntress survivor asset is
        /// available when this class's statics are initialized.
        /// </summary>
        public static SurvivorDef survivorDef = Addressables.LoadAssetAsync<SurvivorDef>("RoR2/Base/Huntress/Huntress.asset").WaitForCompletion();
    }
}
