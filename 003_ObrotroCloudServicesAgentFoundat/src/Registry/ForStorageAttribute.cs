using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Marks a member whose value is kept when the object is stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ForStorageAttribute : Attribute
    {
    }
}
