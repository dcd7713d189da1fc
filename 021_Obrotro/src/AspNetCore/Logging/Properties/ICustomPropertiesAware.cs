/*
 * Contract for accepting a read-only collection of string key/value pairs.
 */
using System.Collections.Generic;

namespace Obrotro.AspNetCore.Logging.Properties
{
    public interface ICustomPropertiesAware
    {
        void AddCustomProperties(IReadOnlyCollection<KeyValuePair<string, string>> properties);
    }
}
