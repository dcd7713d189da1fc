/*
 * Identity provider settings for each client platform: a list of domains, NativeClient settings
 * for iOS and Android, and DesktopClient settings for Windows, Mac and Linux. JsonProperty
 * attributes fix the wire names, including the mixed-case iOS key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers.Workspace.IdpClientConfiguration
{
    public class IdpClientConfiguration
    {
        [JsonProperty("idp_domains")]
        public List<string> IdpDomains { get; set; }
        [JsonProperty("iOS")]
        public NativeClient Ios { get; set; }

        [JsonProperty("android")]
        public NativeClient Android { get; set; }

        [JsonProperty("windows")]
        public DesktopClient Windows { get; set; }

        [JsonProperty("mac")]
        public DesktopClient Mac { get; set; }

        [JsonProperty("linux")]
        public DesktopClient Linux { get; set; }
    }
}
