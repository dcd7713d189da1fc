/*
 * Customer summary whose fields are all nullable: ids, display name, Azure and cloud environment
 * names, geo, reseller and deletion date.
 */
using System;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers;

public sealed class UniversalCustomerModel
{
    public string? CustomerId { get; set; }

    public string? OrgId { get; set; }

    public string? DisplayName { get; set; }

    public string? AzureEnvironmentName { get; set; }

    public string? ObrotroCloudEnvironmentName { get; set; }

    public string? Geo { get; set; }

    public string? ResellerId { get; set; }

    public DateTime? DeletedDate { get; set; }
}
