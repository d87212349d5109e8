// Stand-in for the engine's player loop, time, input, randomness and log. Engine is the host's
// part: it steps frames and presses keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static void Reset()
        {
            behaviours.Clear();
            Time.time = Time.deltaTime = 0;
            Input.down.Clear();
            Input.held.Clear();
            Random.InitState(0);
            AddressableAssets.Addressables.registered.Clear();
        }

        // One frame: Start for the behaviours that have not started, then Update for all of them.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            // A behaviour that wakes during the Start calls above is missing from their list but
            // present in this one, so it gets Update this frame and Start only in the next, while
            // Unity always runs Start before the first Update.
            foreach (MonoBehaviour behaviour in Live())
            {
                Call(behaviour, "Update");
            }
            Input.down.Clear();
            Input.held.Clear();
        }

        // The key goes down, with the modifiers held, in the next frame only.
        public static void PressKey(KeyCode key, params KeyCode[] modifiers)
        {
            Input.down.Add(key);
            Input.held.UnionWith(modifiers.Append(key));
        }

        private static List<MonoBehaviour> Live() => behaviours.Where(b => !b.destroyed && b.awoken && b.gameObject.activeInHierarchy).ToList();

        internal static void Awake(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>())
            {
                Awake(behaviour);
            }
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        // As the engine does, an exception leaves the message in the log and the frame goes on.
        private static void Call(MonoBehaviour behaviour, string message)
        {
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static System.Random random = new System.Random(0);

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>
        /// NextDouble never returns 1, so unlike Unity's float Random.Range the result never
        /// reaches maxInclusive.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift, LeftControl, LeftAlt
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine($"[Warning:Unity Log] {message}");

        public static void LogError(object message) => Console.WriteLine($"[Error:Unity Log] {message}");
    }
}
