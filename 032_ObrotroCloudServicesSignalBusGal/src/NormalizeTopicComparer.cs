using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// Compares topics (messaging namespaces) in their normal form, lower case, so that one topic spelled in another
    /// case is the same topic, as the kernel and the server take it.
    /// </summary>
    public sealed class NormalizeTopicComparer : IEqualityComparer<string>
    {
        public static string Normalize(string topic) => topic?.ToLowerInvariant();

        public bool Equals(string x, string y) => string.Equals(Normalize(x), Normalize(y), StringComparison.Ordinal);

        public int GetHashCode(string topic) => Normalize(topic)?.GetHashCode() ?? 0;
    }
}
