// Stand-in for the game's sound engine (the Wwise API it calls) and its network sound path. Banks
// are plain text, one event name a line, '#' starting a comment line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RoR2.ContentManagement;
using UnityEngine;

public static class AkSoundEngine
{
    private static readonly Dictionary<uint, string> events = new Dictionary<uint, string>();

    // What played, as "<event> on <object>", for the host to read.
    public static readonly List<string> played = new List<string>();

    internal static void Reset()
    {
        events.Clear();
        played.Clear();
    }

    public static void LoadBank(byte[] bank)
    {
        foreach (string line in Encoding.UTF8.GetString(bank).Split('\n').Select(l => l.Trim()))
        {
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                events[GetIDFromString(line)] = line;
            }
        }
    }

    // 32-bit FNV-1 of the lower-case name.
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
        {
            hash = (hash * 16777619) ^ b;
        }
        return hash;
    }

    public static void PostEvent(string eventName, GameObject gameObject) => PostEvent(string.IsNullOrEmpty(eventName) ? 0 : GetIDFromString(eventName), gameObject);

    // Plays only an event that a loaded bank holds.
    public static void PostEvent(uint eventId, GameObject gameObject)
    {
        if (events.TryGetValue(eventId, out string eventName))
        {
            played.Add($"{eventName} on {gameObject.name}");
            Console.WriteLine($"[Sound] {eventName} on {gameObject.name}");
        }
    }
}

namespace RoR2.Audio
{
    public static class EntitySoundManager
    {
        public static void EmitSoundServer(NetworkSoundEventIndex index, GameObject gameObject) =>
            AkSoundEngine.PostEvent(ContentManager.networkSoundEventDefs[(int)index].akId, gameObject);
    }
}
