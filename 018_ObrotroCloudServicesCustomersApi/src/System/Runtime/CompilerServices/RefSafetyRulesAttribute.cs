/*
 * Defines a single-use, non-inherited attribute that applies only to modules and stores one
 * integer as Version.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed class RefSafetyRulesAttribute : System.Attribute {
        public readonly int Version;

        /// <summary>
        /// The readonly field can be set only here.
        /// </summary>
        public RefSafetyRulesAttribute (int x) {
            this.Version = x;
        }
    }
}
