/*
 * Tags a class, at most once, with a Type that is read back through OutputType; subclasses inherit
 * the tag.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class XAOutputTypeAttribute : Attribute
    {

        public XAOutputTypeAttribute(Type outputType)
        {
            OutputType = outputType;
        }

        public Type OutputType
        {
            get; private set;
        }
    }
}
