/*
 * Holds one message text tagged with a language tag.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public class HealthDataConnectivityCheckContent
{
    public string LanguageTag { get; set; }

    public string Message { get; set; }
}
