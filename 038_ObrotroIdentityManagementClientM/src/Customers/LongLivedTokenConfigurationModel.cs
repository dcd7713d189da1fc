using System.ComponentModel.DataAnnotations;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class LongLivedTokenConfigurationModel
    {
        public bool Enabled { get; set; }
        public LongLivedTokenExpiryTypes ExpiryType { get; set; }
        /// <summary>
        /// Seconds; which one applies depends on ExpiryType.
        /// </summary>
        public int AbsoluteExpirySeconds { get; set; }        
        public int SlidingExpirySeconds { get; set; }
    }

    /// <summary>
    /// Rolling is 1 by implicit numbering; reordering members changes stored values.
    /// </summary>
    public enum LongLivedTokenExpiryTypes
    {
        Absolute = 0,
        Rolling
    }
}
