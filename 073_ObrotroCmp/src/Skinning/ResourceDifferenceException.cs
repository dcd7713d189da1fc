/*
 * An exception carrying the resource keys found only in the source skin and the keys found only in
 * the target skin after a comparison.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.Cmp.Skinning
{
    [Serializable]
    public class ResourceDifferenceException : Exception
    {
        /// <summary>
        /// Keys in the source skin with no match in the target; extraTargetResources holds the
        /// reverse.
        /// </summary>
        private List<string> extraSourceResources;
        private List<string> extraTargetResources;

        public ResourceDifferenceException()
        {
        }

        public ResourceDifferenceException(string message)
            : base(message)
        {
        }

        public ResourceDifferenceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Null inputs become empty lists and other inputs are copied. This constructor leaves the
        /// message at the base default.
        /// </summary>
        public ResourceDifferenceException(
            IEnumerable<string> unmatchedSourceResources,
            IEnumerable<string> unmatchedTargetResources)
        {
            if (unmatchedSourceResources == null)
            {
                this.extraSourceResources = new List<string>();
            }
            else
            {
                this.extraSourceResources = new List<string>(unmatchedSourceResources);
            }

            if (unmatchedTargetResources == null)
            {
                this.extraTargetResources = new List<string>();
                return;
            }

            this.extraTargetResources = new List<string>(unmatchedTargetResources);
        }

        protected ResourceDifferenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Returns null for instances built by any constructor other than the two-list one,
        /// including deserialization.
        /// </summary>
        public IEnumerable<string> ExtraSourceResources
        {
            get { return this.extraSourceResources; }
        }

        public IEnumerable<string> ExtraTargetResources
        {
            get { return this.extraTargetResources; }
        }
    }
}
