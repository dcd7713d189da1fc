/*
 * Pairs a nullable upgrading-since time with a last-upgraded time that is non-nullable.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System;

public sealed class HealthDataEvergreenModel
{
    public DateTime? UpgradingSince { get; set; }   
        
    public DateTime LastUpgradedOn { get; set; }
}
