// Stand-in for MonoMod's runtime hooks (MonoMod.RuntimeDetour.HookGen): hooks are recorded here
// and run by the game's hookable methods.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> list))
            {
                hooks[method] = list = new List<Delegate>();
            }
            list.Add(hookDelegate);
        }

        internal static void Reset() => hooks.Clear();

        // The last hook added runs outermost; each gets the next one in as orig, the method's own
        // body innermost.
        internal static void Run<T>(MethodBase method, T self, Action<T> body)
        {
            Action<T> call = body;
            foreach (Delegate hook in hooks.TryGetValue(method, out List<Delegate> list) ? list : new List<Delegate>())
            {
                Action<T> orig = call;
                call = target => hook.DynamicInvoke(orig, target);
            }
            call(self);
        }
    }
}
