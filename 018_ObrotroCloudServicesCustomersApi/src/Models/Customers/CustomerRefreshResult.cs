/*
 * Reports a refresh job's state, read and written as the enum member's name.
 */
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class CustomerRefreshResult
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RefreshJobState State { get; set; }
    }
}
