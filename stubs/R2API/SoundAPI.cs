// Stand-in for R2API's sound module (R2API.SoundAPI): hands a bank to the game's sound engine.
namespace R2API
{
    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static void Add(byte[] bank) => AkSoundEngine.LoadBank(bank);
        }
    }
}
