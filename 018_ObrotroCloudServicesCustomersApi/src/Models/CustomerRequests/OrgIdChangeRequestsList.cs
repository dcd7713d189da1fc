using System.Collections.Generic;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;

/// <summary>
/// Items starts empty, so an omitted list reads as empty, not null.
/// </summary>
public sealed class OrgIdChangeRequestsList
{
    /// <summary>
    /// The next token.
    /// </summary>
    public string? NextToken { get; set; }

    /// <summary>
    /// List of OrgId change requests.
    /// </summary>
    public List<OrgIdChangeRequest> Items { get; set; } = new List<OrgIdChangeRequest>();
}
