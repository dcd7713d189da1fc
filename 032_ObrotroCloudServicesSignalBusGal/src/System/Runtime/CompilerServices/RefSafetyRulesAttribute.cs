/*
 * Declares a module-level attribute, allowed once and not inherited, whose constructor stores an
 * integer in the public Version field.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version) : base()
        {
            Version = version;
        }
    }
}
