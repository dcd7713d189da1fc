/*
 * Base for property sets enumerated as string key/value pairs, supplied by each subclass's
 * GetEnumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Logging.Properties
{
    public abstract class LogProperties : IEnumerable<KeyValuePair<string, string>>
    {
        public abstract IEnumerator<KeyValuePair<string, string>> GetEnumerator();

        /// <summary>
        /// Forwards to the abstract generic version.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
