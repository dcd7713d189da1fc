// Built for the net48 target only (051 runs on Mono): the .NET 7 Dictionary.AsReadOnly extension that
// AssemblyInformation calls, over the framework's ReadOnlyDictionary.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obrotro
{
    internal static class Net48Polyfills
    {
        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }
    }
}
