using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public static class SettingsUtilities
    {
        /// <summary>
        /// The address of a service from a service address format such as "https://service.example.net": "service" becomes
        /// the service name and the path the customer name. An empty format or service name gives an empty string.
        /// </summary>
        public static string GenerateServiceUri(string serviceAddressFormat, string service, string customer)
        {
            if (string.IsNullOrEmpty(serviceAddressFormat) || string.IsNullOrEmpty(service))
            {
                return string.Empty;
            }

            return new UriBuilder(serviceAddressFormat.Replace("https://service", "https://" + service))
            {
                Path = customer ?? string.Empty
            }.Uri.ToString();
        }
    }
}
