/*
 * Input to RegisterService and UpdateServiceRegistration, holding the service's identity, public
 * key, profile, allowed names and contact info.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ServiceRegistrationModel
    {
        public IEnumerable<string> AllowedNames { get; set; }

        public string ContactInfo { get; set; }

        public string Instance { get; set; }

        public string PublicKey { get; set; }

        public string Service { get; set; }

        public string ServiceProfile { get; set; }

        /// <summary>
        /// Null leaves the lifetime unset.
        /// </summary>
        public TimeSpan? Lifetime { get; set; }

        public string Geo { get; set; }
    }
}
