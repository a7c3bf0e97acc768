// Stand-in for MonoMod.RuntimeDetour's Hook, which no registry serves: a working detour handed on
// to Harmony. Every call of `from` then runs `to`, given first a delegate that runs the original.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    /// <summary>
    /// This stub has no Dispose or Undo, so a hook can't be removed, unlike MonoMod's Hook.
    /// </summary>
    public class Hook
    {
        static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.Hook");
        static readonly Dictionary<MethodBase, Func<object, object[], object>> hooks = new Dictionary<MethodBase, Func<object, object[], object>>();
        // Lets the next detoured call run the original body.
        [ThreadStatic]
        static bool callOriginal;

        public Hook(MethodBase from, MethodInfo to) : this(from, to, null)
        {
        }

        public Hook(MethodBase from, Delegate to) : this(from, to.Method, to.Target)
        {
        }

        Hook(MethodBase from, MethodInfo to, object target)
        {
            var origType = to.GetParameters()[0].ParameterType;
            var invoke = origType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression call = Expression.Call(typeof(Hook).GetMethod(nameof(CallOriginal), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(from, typeof(MethodBase)),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType != typeof(void))
            {
                call = Expression.Convert(call, invoke.ReturnType);
            }
            var orig = Expression.Lambda(origType, call, parameters).Compile();
            // A second Hook on the same method overwrites the first one's entry here, whereas
            // MonoMod stacks the hooks so that each runs.
            hooks[from] = (self, args) => to.Invoke(target, new object[] { orig, self }.Concat(args).ToArray());
            var prefix = ((MethodInfo)from).ReturnType == typeof(void) ? nameof(PrefixVoid) : nameof(Prefix);
            harmony.Patch(from, prefix: new HarmonyMethod(typeof(Hook).GetMethod(prefix, BindingFlags.NonPublic | BindingFlags.Static)));
        }

        static object CallOriginal(MethodBase from, object[] selfAndArgs)
        {
            callOriginal = true;
            try
            {
                return from.Invoke(selfAndArgs[0], selfAndArgs[1..]);
            }
            finally
            {
                callOriginal = false;
            }
        }

        static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args, ref object __result)
        {
            if (callOriginal)
            {
                callOriginal = false;
                return true;
            }
            __result = hooks[__originalMethod](__instance, __args);
            return false;
        }

        static bool PrefixVoid(MethodBase __originalMethod, object __instance, object[] __args)
        {
            object result = null;
            return Prefix(__originalMethod, __instance, __args, ref result);
        }
    }
}
