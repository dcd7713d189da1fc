namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;

/// <summary>
/// Adds both OrgIds and the initiator to the inherited id, type and status.
/// </summary>
public class OrgIdChangeRequest : CustomerRequest
{
    /// <summary>
    /// The current OrgId.
    /// </summary>
    public string? CurrentOrgId { get; set; }

    /// <summary>
    /// New OrgId.
    /// </summary>
    public string? NewOrgId { get; set; }

    /// <summary>
    /// The initiator email address.
    /// </summary>
    public string? InitiatorEmail { get; set; }
}
