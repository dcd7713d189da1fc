namespace Obrotro.Xaxd.Build
{
  using System;
 /// <summary>
    /// Attribute to assist in identifying Obrotro Cloud product based assemblies in a Obrotro Cloud Product
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class ObrotroCloudAssemblyAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroCloudAssemblyAttribute"/> class.
        /// </summary>
        public ObrotroCloudAssemblyAttribute()
        {
        }
    }
}
