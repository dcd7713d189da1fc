/*
 * Supplies one EventKeywords mask with the low 63 bits set, so every keyword below the top bit
 * matches.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    /// <summary>
    /// All keywords enabled
    /// </summary>
    public static class AllKeywords
    {
        public const EventKeywords Value = unchecked((EventKeywords)0x7fffffffffffffffL);
    }
}
