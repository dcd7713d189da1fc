/*
 * An alias of a principal: type, alias text, name, login properties, claims, owning cust_id and a
 * nullable last-used time. ToString shows only type and alias, so the password in login_properties
 * stays out of that text.
 */
using Obrotro.IdentityManagement.Client.Models.Principals;

using System;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalAliasModel
    {
        public string type { get; set; }

        public string alias { get; set; }

        public string name { get; set; }

        public LoginPropertiesModel login_properties { get; set; }

        public IEnumerable<PrincipalAliasClaimModel> claims { get; set; }

        public string cust_id { get; set; }

        public DateTimeOffset? last_used_at { get; set; }

        public override string ToString()
        {
            return $"type={type} alias={alias}";
        }
    }
}
