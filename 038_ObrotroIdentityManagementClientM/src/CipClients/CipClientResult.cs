/*
 * A CIP client as read back: id, secret, issuer and redirect URI strings plus an etag. Both
 * timestamps are nullable, so missing values stay null.
 */
using System;

namespace Obrotro.IdentityManagement.Client.Models.CipClients
{
    public sealed class CipClientResult
    {

        public string client_id { get; set; }

        public string client_secret { get; set; }
        public string issuer_fqdn {get;set; }
        public string redirect_uri {get;set;}

        public string etag { get; set; }

        public DateTime? created_time { get; set; }

        public DateTime? updated_time { get; set; }
    }
}
