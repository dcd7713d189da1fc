/*
 * Wraps configuration items with a nullable updated date.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;
using System.Collections.Generic;

public sealed class ConfigurationInformation
{
    public IEnumerable<ConfigurationInformationItem> Items { get; set; }

    public DateTime? UpdatedDate { get; set; }
}
