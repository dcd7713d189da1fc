/*
 * Tags a cmdlet class with the type of object it outputs, once per class, and subclasses inherit
 * the tag.
 */
using System;

namespace Obrotro.Commands.HelpGenerator.Attributes {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class XAOutputTypeAttribute : Attribute {
        public XAOutputTypeAttribute(Type outputType) {
            OutputType = outputType;
        }

        public Type OutputType { get; private set; }
    }
}
