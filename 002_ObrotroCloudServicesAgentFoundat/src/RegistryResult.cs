using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold operation result resource of registry
    /// </summary>
    [KnownType(typeof(string[]))]
    [KnownType(typeof(byte[]))]
    public class RegistryResult
    {
        /// <summary>
        /// Message for error this can have a message for successfull operation as well.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Status of the operation, in case of any error
        /// </summary>
        public RegistryOperationResult OperationResult { get; set; }
    }

    /// <summary>
    /// Result of a subkey listing. OperationMessage carries the error text and Value holds the
    /// walked key tree.
    /// </summary>
    public class RegistrySubKeyResult
    {
        public string OperationMessage { get; set; }

        public RegistryOperationResult OperationResult { get; set; }

        public List<RegistrySubKeyItems> Value { get; set; }
    }

    /// <summary>
    /// A recursive structure, with sub keys and values within.
    /// </summary>
    public class RegistrySubKeyItems
    {
        public RegistrySubKeyItems()
        {
            // Values starts as an empty list so callers can add to it directly; SubKeys starts
            // null and is set only when subkeys exist.
            Values = new List<KeyValuePair<string, object>>();
        }

        public string Key { get; set; }

        public List<KeyValuePair<string, object>> Values { get; set; }

        /// <summary>
        /// Nests to the depth requested by RegistryCommand.MaxDepth.
        /// </summary>
        public List<RegistrySubKeyItems> SubKeys { get; set; }
    }
}
