/*
 * Result of GetLocalPublicKeysInfo: the keys and fields of PublicKeyCollection plus dates and an
 * enabled flag, each null when the response omits it.
 */
using System;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class LocalPublicKeyCollection : PublicKeyCollection
    {
        public DateTime? DateCreated { get; set; }

        public DateTime? DateUpdated { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public bool? IsEnabled { get; set; }

        public DateTime? LastAccessed { get; set; }
    }
}
