/*
 * Rewrites instance names by replacing each reserved character with its paired substitute, then
 * cutting the result to the shared length limit.
 */
using System;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    public static class Utilities
    {
        private static readonly char[] ILLEGAL_CHARS = { '(', ')', '#', '\\', '/' };
        /// <summary>
        /// These are paired by index with ILLEGAL_CHARS, so both arrays must keep the same length
        /// and order.
        /// </summary>
        private static readonly char[] REPLACEMENT_CHARS = { '[', ']', '_', '_', '_' };

        public static string MakeSafeInstanceName(string instanceName)
        {
            if (instanceName == null)
            {
                return null;
            }

            if (instanceName.IndexOfAny(ILLEGAL_CHARS) >= 0)
            {
                for (int i = 0; i < ILLEGAL_CHARS.Length; i++)
                {
                    instanceName = instanceName.Replace(ILLEGAL_CHARS[i], REPLACEMENT_CHARS[i]);
                }
            }
            // Truncation runs after replacement, so a 130-character name keeps only its first 123
            // characters.
            if (instanceName.Length > Constants.MAX_INSTANCE_NAME_LENGTH)
            {
                instanceName = instanceName.Substring(0, Constants.MAX_INSTANCE_NAME_LENGTH);
            }
            return instanceName;
        }
    }
}
