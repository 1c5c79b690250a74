// Stand-in for MonoMod.RuntimeDetour, which patches the game's methods at run time. Here the game's
// stand-in methods run through their On.* events themselves; this is what those events share.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace MonoMod.RuntimeDetour
{
    public static class HookEndpoint
    {
        /// <summary>
        /// Wraps a method's own body in the hooks added to its event: the last hook added runs first,
        /// and each gets the rest of the chain as orig. With no hook, the body itself is returned.
        /// </summary>
        public static TOrig Chain<TOrig>(TOrig body, Delegate hooks) where TOrig : Delegate
        {
            foreach (var hook in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                var parameters = typeof(TOrig).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                var call = Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(body) }.Concat(parameters));
                body = Expression.Lambda<TOrig>(call, parameters).Compile();
            }
            return body;
        }
    }
}
