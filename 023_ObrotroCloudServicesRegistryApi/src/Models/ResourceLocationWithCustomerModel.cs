namespace Obrotro.CloudServices.Registry.Api.Models;

/// <summary>
/// Represents a Resource location associated with a customer.
/// </summary>
public class ResourceLocationWithCustomerModel : ResourceLocationModel
{
    /// <summary>
    /// Gets or sets the customer id.
    /// </summary>
    public string? CustomerId { get; set; }
}
