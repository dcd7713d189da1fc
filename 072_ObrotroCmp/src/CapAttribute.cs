namespace Obrotro.Cmp
{
    using System;

    /// <summary>
    /// Names the CMP capability that a member of a feature's capability-key enum (e.g. Phone's PhoneCaps) is a key of.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal sealed class CapAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the capability the key belongs to.
        /// </summary>
        public Interop.CMP_CAP_ID CMP_CAP_ID { get; set; }
    }
}
