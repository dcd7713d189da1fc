/*
 * Holds one configuration entry as plain strings (Type, ActionType, Path, Name, ValueType and
 * Value) plus a nullable UpdatedDateTime; no attributes or defaults apply, so every member starts
 * null and any combination of values is accepted.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class ConfigurationInformationItem
    {
        public string Type
        {
            get; set;
        }

        public string ActionType
        {
            get; set;
        }

        public string Path
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string ValueType
        {
            get; set;
        }

        public string Value
        {
            get; set;
        }

        // Reserved for syncing to local cache.
        public DateTime? UpdatedDateTime
        {
            get; set;
        }
    }
}
