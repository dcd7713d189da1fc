/*
 * Declares an empty marker attribute that may be applied only to assemblies.
 */
using System;

namespace Obrotro.Xaxd.Build
{
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class ObrotroCloudAssemblyAttribute : Attribute
    {
        public ObrotroCloudAssemblyAttribute()
        {
        }
    }
}
