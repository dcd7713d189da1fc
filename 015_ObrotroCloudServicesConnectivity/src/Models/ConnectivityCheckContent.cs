/*
 * Holds one check message together with its language tag.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Contracts.Models
{
    public class ConnectivityCheckContent
    {
        public string LanguageTag { get; set; }
        public string Message { get; set; }
    }
}
