/*
 * Maps a program record, whose JSON keys end in the __c suffix, onto readable property names, and
 * wraps a list of such records under a result key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Programs
{
    public class ProgramModel
    {
        /// <summary>
        /// JsonProperty attributes set the JSON key names that Newtonsoft.Json uses when reading
        /// and writing. Name and Id have no attribute, so they use their property names.
        /// </summary>
        [JsonProperty("Legal_Agreement_Accepted_By__c")]
        public string LegalAgreement { get; set; }

        [JsonProperty("Account__c")]
        public string Account { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// EndDate and StartDate are nullable, so a missing or null date stays null. InceptionDate
        /// is kept as a raw string.
        /// </summary>
        [JsonProperty("End_Date__c")]
        public DateTime? EndDate { get; set; }

        [JsonProperty("Country__c")]
        public string Country { get; set; }

        [JsonProperty("Type__c")]
        public string Type { get; set; }

        [JsonProperty("Primary_Contact_Email__c")]
        public string Email { get; set; }

        [JsonProperty("Preferred_Distributor__c")]
        public string PreferredDistributor { get; set; }

        [JsonProperty("Stage__c")]
        public string Stage { get; set; }

        [JsonProperty("Inception_Date__c")]
        public string InceptionDate { get; set; }

        [JsonProperty("Geo__c")]
        public string Geo { get; set; }

        [JsonProperty("Account_Org_ID__c")]
        public string AccountOrgId { get; set; }

        public string Id { get; set; }

        [JsonProperty("Start_Date__c")]
        public DateTime? StartDate { get; set; }
    }

    public class ProgramsModel
    {
        /// <summary>
        /// With no JsonProperty attribute, this property serializes under its own lowercase name,
        /// result.
        /// </summary>
        public List<ProgramModel> result { get; set; }
    }
}
