/*
 * Supplies the game's content manager with a pack holding the network sound event defs gathered in
 * the static list. Initialize subscribes to the provider-collection event, whose handler hands
 * back this instance. The static load step copies the list into the pack, and generation copies
 * that pack into the output. Each of the three async steps finishes in a single pass and reports
 * full progress.
 */
using RoR2;
using RoR2.ContentManagement;
using System.Collections;
using System.Collections.Generic;

namespace SeiaHuntressVoiceover.Modules
{
    public class Content : IContentPackProvider
    {
        internal ContentPack contentPack = new ContentPack();

        public string identifier => "com.Zalbetro.SeiaHuntressVoiceover";

        public static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        public void Initialize()
        {
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            this.contentPack.identifier = this.identifier;
            // ToArray takes a snapshot of the list here, so defs added after this step are not
            // part of the pack.
            this.contentPack.networkSoundEventDefs.Add(networkSoundEventDefs.ToArray());
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(this.contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
