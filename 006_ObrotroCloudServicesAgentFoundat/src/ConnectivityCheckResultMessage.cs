/*
 * Carries connectivity check outcomes in a Message: Results holds one model per check, with its
 * success flag, severity and descriptive fields, and each model's Content lists text entries keyed
 * by language tag.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.AgentHub.ApiClient.Models;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class ConnectivityCheckResultMessage : Message
    {
        public IEnumerable<ConnectivityCheckResultModel> Results { get; set; }
    }

    public class ConnectivityCheckResultModel
    {
        public string Provider { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Target { get; set; }
        public string Label { get; set; }
        public bool IsSuccess { get; set; }
        public string Description { get; set; }
        public ConnectivityCheckSeverity Severity { get; set; }
        /// <summary>
        /// Content is a list, so one check may carry several texts.
        /// </summary>
        public IList<ConnectivityCheckContent> Content { get; set; }
    }

    public class ConnectivityCheckContent
    {
        public string LanguageTag { get; set; }
        public string Message { get; set; }
    }
}
