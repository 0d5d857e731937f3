using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Services the host program can plug in through DecoupleAdapter.
    /// </summary>
    public enum DecoupleAdapterKey
    {
        /// <summary>
        /// Argument: the resource key; result: its text, or null/empty when the host has none.
        /// </summary>
        GetResourceString,
    }

    /// <summary>
    /// Lets the host program supply services (such as resource strings) without this library
    /// referencing it. The host registers one handler per key, normally at start-up.
    /// </summary>
    public static class DecoupleAdapter
    {
        private static readonly Dictionary<DecoupleAdapterKey, Func<object, object>> handlers = new Dictionary<DecoupleAdapterKey, Func<object, object>>();

        /// <summary>
        /// Sets the handler for key, replacing any earlier one; a null handler removes it.
        /// </summary>
        public static void Register(DecoupleAdapterKey key, Func<object, object> handler)
        {
            if (handler == null)
                handlers.Remove(key);
            else
                handlers[key] = handler;
        }

        /// <summary>
        /// Runs the handler registered for key with arg; default(T) when none is registered.
        /// </summary>
        public static T Execute<T>(DecoupleAdapterKey key, object arg)
        {
            Func<object, object> handler;
            if (!handlers.TryGetValue(key, out handler))
                return default(T);
            return (T)handler(arg);
        }
    }
}
