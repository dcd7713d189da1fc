using System;

namespace Obrotro.Diagnostics
{
    /// <summary>
    /// Names a tracing module: the name its output is written under and the module's identifier.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TracingModuleAttribute : Attribute
    {
        public TracingModuleAttribute(string name, string guid)
        {
            Name = name;
            Guid = new Guid(guid);
        }

        public string Name { get; private set; }

        public Guid Guid { get; private set; }
    }
}
