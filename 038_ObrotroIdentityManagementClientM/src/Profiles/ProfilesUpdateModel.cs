using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Obrotro.IdentityManagement.Client.Models.Profiles
{
    public sealed class ProfilesUpdateModel
    {
        public string Provider { get; set; }
        /// <summary>
        /// A TimeSpan is serialized by Newtonsoft.Json as text such as "01:30:00".
        /// </summary>
        public TimeSpan RefreshAfter { get; set; }
        public IEnumerable<Claim> ClaimsGroup { get; set; }   // Note that Claim is a complex type (it can not be serialized)
    }
}
