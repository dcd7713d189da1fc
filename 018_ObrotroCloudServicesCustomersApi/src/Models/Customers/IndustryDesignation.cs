/*
 * Pairs an industry designation's code with its human-readable description text.
 */
using System.Text.Json.Serialization;


namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class IndustryDesignation
    {
        public string Code { get; set; }

        public string Description { get; set; }
    }
}
