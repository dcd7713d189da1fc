namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;

/// <summary>
/// Base for OrgIdChangeRequest; an absent Type or Status deserializes as the enum's zero value.
/// </summary>
public class CustomerRequest
{
    /// <summary>
    /// The request Id.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// The customer's id.
    /// </summary>
    public string? CustomerId { get; set; }

    /// <summary>
    /// The customer request type.
    /// </summary>
    public CustomerRequestType Type { get; set; }

    /// <summary>
    /// The request status.
    /// </summary>
    public CustomerRequestStatus Status { get; set; }
}
