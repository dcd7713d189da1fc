namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;

/// <summary>
/// Body for requesting an OrgId change; unlike OrgIdChangeRequest, it has no Id or Status.
/// </summary>
public class OrgIdChangeCreateRequest
{
    /// <summary>
    /// The customer's id.
    /// </summary>
    public string? CustomerId { get; set; }

    /// <summary>
    /// The current OrgId.
    /// </summary>
    public string? CurrentOrgId { get; set; }

    /// <summary>
    /// The new OrgId.
    /// </summary>
    public string? NewOrgId { get; set; }

    /// <summary>
    /// The initiator email address.
    /// </summary>
    public string? InitiatorEmail { get; set; }
}
