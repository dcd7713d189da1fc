/*
 * Carries an edge server's bootstrapper, components and prerequisites versions, environment,
 * information, address format, Windows SID, message id and status, local time offset, MSI products
 * and an immediate-upgrade flag.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;
using System.Collections.Generic;

public sealed class EdgeServerMessageRequest
{
    public string BootstrapperVersion { get; set; }
    
    public string ComponentsVersion { get; set; }

    public string PrerequisitesVersion { get; set; }

    public string EdgeServerId { get; set; }

    public EnvironmentInfo Environment { get; set; }

    public string Information { get; set; }

    public string ServiceAddressFormat { get; set; }

    public string WindowsSid { get; set; }

    public Guid? MessageId { get; set; }

    public EdgeServerMessageStatus? Status { get; set; }

    public TimeSpan? LocalDateTimeOffset { get; set; }

    public IList<EdgeServerMsiProductModel> MsiProducts { get; set; }

    /// <summary>
    /// A plain bool, false unless set.
    /// </summary>
    public bool ImmediateUpgrade { get; set; }
}
