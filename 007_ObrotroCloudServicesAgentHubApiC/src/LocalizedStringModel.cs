/*
 * Pairs a language string with the text content for that language.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class LocalizedStringModel
    {
        public string Language { get; set; }
        public string Content { get; set; }
    }
}
