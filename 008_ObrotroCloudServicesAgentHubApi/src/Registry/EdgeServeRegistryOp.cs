/*
 * Defines request and result shapes for registry work. The delete, get and set requests each name
 * a hive, a key of at most 8192 characters and a value name. Get adds a depth limit, and set adds
 * a value kind and a dynamic value. Results form a tree of EdgeServerRegistrySubKeyResultModel
 * nodes, each holding its key, its name/value pairs and its child keys.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Registry
{
    /// <summary>
    /// Only Key and Name carry sanitizing and validation attributes; RegistryHive is free text such
    /// as "LocalMachine".
    /// </summary>
    public sealed class EdgeServeRegistryDeleteValueModel
    {
        // Registry hive
        public string RegistryHive { get; set; }

        // Registry key
        [Sanitize]
        [StringLength(8192)]
        public string Key { get; set; }

        // Registry Name
        [Sanitize]
        [Identifier]
        public string Name { get; set; }
        internal static EdgeServeRegistryDeleteValueModel Sample => new EdgeServeRegistryDeleteValueModel
        {
            RegistryHive = "LocalMachine",
            Key = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
            Name = "Configured"
        };
    }

    /// <summary>
    /// Has the same hive, key and name fields as the delete model, plus MaxDepth, which limits how
    /// many levels of sub keys and values are read.
    /// </summary>
    public sealed class EdgeServeRegistryGetValueModel
    {
        // Registry hive
        public string RegistryHive { get; set; }

        // Registry key
        [Sanitize]
        [StringLength(8192)]
        public string Key { get; set; }

        // Registry Name
        [Sanitize]
        [Identifier]
        public string Name { get; set; }

        // Sub keys/values maximum getting depth
        [Sanitize]
        public int MaxDepth { get; set; } = 1;
        /// <summary>
        /// The sample overrides the default MaxDepth of 1 with 10.
        /// </summary>
        internal static EdgeServeRegistryGetValueModel Sample => new EdgeServeRegistryGetValueModel
        {
            RegistryHive = "LocalMachine",
            Key = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
            Name = "Configured",
            MaxDepth = 10
        };
    }

    /// <summary>
    /// ValueKind is text naming a RegistryValueKind member such as "DWord". Value is dynamic, so
    /// its runtime type depends on whoever fills it, for example a deserializer.
    /// </summary>
    public sealed class EdgeServeRegistrySetValueModel
    {
        // Registry hive
        public string RegistryHive { get; set; }

        // Registry key
        [Sanitize]
        [StringLength(8192)]
        public string Key { get; set; }

        // Registry Name
        [Sanitize]
        [Identifier]
        public string Name { get; set; }

        // Registry data kind
        // https://docs.microsoft.com/en-us/dotnet/api/microsoft.win32.registryvaluekind?view=netcore-3.1
        public string ValueKind { get; set; }

        // Value to set 
        public dynamic Value { get; set; }
        /// <summary>
        /// Sets the value named Configured, of kind DWord, to the integer 1 under the sample key.
        /// </summary>
        internal static EdgeServeRegistrySetValueModel Sample => new EdgeServeRegistrySetValueModel
        {
            RegistryHive = "LocalMachine",
            Key = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
            Name = "Configured",
            ValueKind = "DWord",
            Value = 1
        };
    }

    /// <summary>
    /// Unlike the request models, this class is not sealed. Each node nests its child nodes in
    /// SubKeys, so a result forms a tree.
    /// </summary>
    public class EdgeServerRegistrySubKeyResultModel
    {
        public string Key { get; set; }
        public List<KeyValuePair<string, dynamic>> Values { get; set; }
        public List<EdgeServerRegistrySubKeyResultModel> SubKeys { get; set; }

        /// <summary>
        /// Only Values is created here. SubKeys stays null until assigned, so a node without
        /// children, like the sample's RegChildKey, has a null SubKeys rather than an empty list.
        /// </summary>
        public EdgeServerRegistrySubKeyResultModel()
        {
            Values = new List<KeyValuePair<string, dynamic>>();
        }
        /// <summary>
        /// Two-level sample: RegKey holds two string values and one child node.
        /// </summary>
        internal static EdgeServerRegistrySubKeyResultModel Sample => new EdgeServerRegistrySubKeyResultModel
        {
            Key = "RegKey",
            Values = new List<KeyValuePair<string, dynamic>>()
            {
                new KeyValuePair<string, dynamic>("DWORD1", "DWORDValue1"),
                new KeyValuePair<string, dynamic>("DWORD2", "DWORDValue2")
            },
            SubKeys = new List<EdgeServerRegistrySubKeyResultModel>()
            {
                new EdgeServerRegistrySubKeyResultModel()
                {
                    // The child holds two more string values and never sets SubKeys.
                    Key = "RegChildKey",
                    Values = new List<KeyValuePair<string, dynamic>>()
                    {
                        new KeyValuePair<string, dynamic>("DWORD3", "DWORDValue3"),
                        new KeyValuePair<string, dynamic>("DWORD4", "DWORDValue4")
                    }
                }
            }
        };
    }
}
