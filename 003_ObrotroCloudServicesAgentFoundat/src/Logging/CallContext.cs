namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// Named slots that follow the logical call, async continuations included, where the .NET Framework's remoting
    /// call context kept them.
    /// </summary>
    internal static class CallContext
    {
        private static readonly ConcurrentDictionary<string, AsyncLocal<object>> Slots = new ConcurrentDictionary<string, AsyncLocal<object>>();

        public static object GetData(string name)
        {
            return Slots.TryGetValue(name, out var slot) ? slot.Value : null;
        }

        public static void SetData(string name, object data)
        {
            Slots.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;
        }
    }
}
