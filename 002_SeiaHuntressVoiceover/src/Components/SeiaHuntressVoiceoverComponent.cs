/*
 * Lets the player trigger any of fifteen voice lines with keyboard shortcuts while this component
 * sits on a body. Every frame, Update polls each shortcut held by SeiaHuntressVoiceoverPlugin. For
 * each one pressed this frame, it hands the matching sound event to the base component's
 * PlayNetworkSound. The events are static fields, shared by every instance and assigned nowhere in
 * this class.
 */
using BaseVoiceoverLib;
using BepInEx.Configuration;
using RoR2;

namespace SeiaHuntressVoiceover.Components
{
    /// <summary>
    /// Added to a body wearing the Seia skin. Each keybind plays its line from that body.
    /// </summary>
    public class SeiaHuntressVoiceoverComponent : BaseVoiceoverComponent
    {
        /// <summary>
        /// In Update each event pairs with the plugin's shortcut of the same suffix, for example
        /// nseTitle with btnTitle.
        /// </summary>
        public static NetworkSoundEventDef nseTitle;
        public static NetworkSoundEventDef nseThanks;
        public static NetworkSoundEventDef nseShout;
        public static NetworkSoundEventDef nseHurt;
        public static NetworkSoundEventDef nseBang;
        public static NetworkSoundEventDef nseRetire;
        public static NetworkSoundEventDef nsePointless;
        public static NetworkSoundEventDef nseProtagonist;
        public static NetworkSoundEventDef nseEx1;
        public static NetworkSoundEventDef nseEx2;
        public static NetworkSoundEventDef nseEx3;
        public static NetworkSoundEventDef nseExLv1;
        public static NetworkSoundEventDef nseExLv2;
        public static NetworkSoundEventDef nseExLv3;
        public static NetworkSoundEventDef nseCommon;

        /// <summary>
        /// Each shortcut is tested on its own, so two keys pressed in one frame request two lines.
        /// </summary>
        private void Update()
        {
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnTitle, nseTitle);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnThanks, nseThanks);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnShout, nseShout);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnHurt, nseHurt);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnBang, nseBang);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnRetire, nseRetire);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnPointless, nsePointless);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnProtagonist, nseProtagonist);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnEx1, nseEx1);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnEx2, nseEx2);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnEx3, nseEx3);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnExLv1, nseExLv1);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnExLv2, nseExLv2);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnExLv3, nseExLv3);
            PlayOnKeyDown(SeiaHuntressVoiceoverPlugin.btnCommon, nseCommon);
        }

        /// <summary>
        /// keybind.Value is read on each call, so a rebind in the settings takes effect on the next
        /// frame. IsDown is true only in the frame the key goes down, so holding the key plays the
        /// line once.
        /// </summary>
        private void PlayOnKeyDown(ConfigEntry<KeyboardShortcut> keybind, NetworkSoundEventDef nse)
        {
            if (keybind.Value.IsDown())
            {
                PlayNetworkSound(nse);
            }
        }
    }
}
