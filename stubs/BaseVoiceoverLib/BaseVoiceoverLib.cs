// Stand-in for the BaseVoiceoverLib mod: a VoiceoverInfo ties a voiceover component to a skin of a
// body; the lobby's selection of that skin runs its selectActions, and a body that spawns wearing it
// gets the component.
using System;
using System.Linq;
using RoR2;
using RoR2.Audio;
using UnityEngine;

namespace BaseVoiceoverLib
{
    public class VoiceoverInfo
    {
        public Action<GameObject> selectActions;
        private readonly Type componentType;
        private readonly SkinDef skinDef;
        private readonly BodyIndex bodyIndex;

        public VoiceoverInfo(Type componentType, SkinDef skinDef, string bodyName)
        {
            this.componentType = componentType;
            this.skinDef = skinDef;
            bodyIndex = BodyCatalog.FindBodyIndex(bodyName);
            Game.onSurvivorSkinSelected += OnSkinSelected;
            CharacterBody.onBodyStartGlobal += OnBodyStart;
        }

        private bool IsVoiceoverSkin(GameObject bodyPrefab, int skinIndex) =>
            bodyPrefab.GetComponent<CharacterBody>().bodyIndex == bodyIndex && SkinCatalog.FindSkinsForBody(bodyIndex).ElementAtOrDefault(skinIndex) == skinDef;

        private void OnSkinSelected(GameObject bodyPrefab, int skinIndex, GameObject mannequin)
        {
            if (IsVoiceoverSkin(bodyPrefab, skinIndex))
            {
                selectActions?.Invoke(mannequin);
            }
        }

        private void OnBodyStart(CharacterBody body)
        {
            if (IsVoiceoverSkin(body.gameObject, body.skinIndex))
            {
                body.gameObject.AddComponent(componentType);
            }
        }
    }

    public abstract class BaseVoiceoverComponent : MonoBehaviour
    {
        // Plays the event through the game's network sound path, from this body.
        protected void PlayNetworkSound(NetworkSoundEventDef networkSoundEventDef) => EntitySoundManager.EmitSoundServer(networkSoundEventDef.index, gameObject);
    }
}
