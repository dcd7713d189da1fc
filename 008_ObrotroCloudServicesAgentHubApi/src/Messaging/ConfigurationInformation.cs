using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    /// <summary>
    /// The set of configuration items sent to an agent, plus the time they were last changed.
    /// </summary>
    public sealed class ConfigurationInformation
    {
        public IEnumerable<ConfigurationInformationItem> Items { get; set; }

        /// <summary>
        /// Server date time when the Configuration information got updated.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }
    }
}
