/*
 * Settings for long-lived tokens: an on/off flag, an expiry type, and absolute and sliding
 * expiries held as int seconds.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class LongLivedTokenConfigurationModel
    {
        public bool Enabled { get; set; }
        public LongLivedTokenExpiryTypes ExpiryType { get; set; }
        public int AbsoluteExpirySeconds { get; set; }        
        public int SlidingExpirySeconds { get; set; }
    }
}
