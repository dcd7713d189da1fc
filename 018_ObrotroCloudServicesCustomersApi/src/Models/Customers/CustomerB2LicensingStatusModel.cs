/*
 * Groups a customer's B2 licensing check: its status, country flag, industry designation, case
 * number and question responses.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class CustomerB2LicensingStatusModel
    {
        /// <summary>
        /// Status is written and read as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public B2CheckStatus B2CheckStatus { get; set; }

        public bool? IsCustomerInSup3Country { get; set; }

        public IndustryDesignation IndustryDesignation { get; set; }

        public string CaseNumber { get; set; }

        public IList<B2QuestionResponse> QuestionResponses { get; set; }
    }
}
