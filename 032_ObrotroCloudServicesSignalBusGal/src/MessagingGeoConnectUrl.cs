/*
 * Immutable pair of messaging URL and geo with value equality, so it can key dictionaries. Two
 * instances are equal when both strings match ordinally, including case.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class MessagingGeoConnectUrl
    {
        public MessagingGeoConnectUrl(string messagingConnectUrl, string geo)
        {
            MessagingConnectUrl = messagingConnectUrl;
            Geo = geo;
        }

        public string MessagingConnectUrl { get; }

        public string Geo { get; }

        public override bool Equals(object obj)
        {
            // The == operator is not overloaded here, so this is a reference check.
            if(this == obj)
            {
                return true;
            }

            if(obj is MessagingGeoConnectUrl other)
            {
                return this.Equals(other);
            }
           
            return false;
        }

        /// <summary>
        /// Hashes both strings, so both must be non-null. Equal instances produce equal hashes, as
        /// dictionary lookups require.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 17;
            hash = (hash * 31) + MessagingConnectUrl.GetHashCode();
            hash = (hash * 31) + Geo.GetHashCode();
            return hash;
        }

        private bool Equals(MessagingGeoConnectUrl other)
        {
            return this.MessagingConnectUrl == other.MessagingConnectUrl && this.Geo == other.Geo;
        }
    }
}
