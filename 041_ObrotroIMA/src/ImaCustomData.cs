/*
 * Base for records that marshal by reflection. Each public instance property declared on the
 * concrete class is written or read in the order reflection returns it, and properties inherited
 * from a base class are skipped. Adding, removing or reordering properties therefore changes the
 * wire layout. The thread-static Serving flag swaps which of the ReadOnly and WriteOnly attributes
 * excludes a property.
 */
using System;
using System.Reflection;

namespace Obrotro.IMA
{
    public class ImaCustomData : ICustomMarshalledType
    {
        /// <summary>
        /// Set while a subsystem served in this process (SubSystem.HandleMessage) reads a request
        /// or writes its reply: the serving side reads what clients write and writes what they read.
        /// </summary>
        [ThreadStatic]
        internal static bool Serving;

        /// <summary>
        /// Runs after every property has been read. The base version does nothing, so an override
        /// can derive fields from what was read.
        /// </summary>
        public virtual void PostUnmarshalStep()
        {
        }

        private PropertyInfo[] GetProperties()
        {
            Type t = this.GetType();
            return t.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
        }

        public void Marshal(MessageWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            object value;
            foreach (PropertyInfo p in GetProperties())
            {
                // When not serving, properties marked ReadOnly are skipped on write. While
                // Serving, WriteOnly ones are skipped instead, mirroring the choice UnMarshal
                // makes.
                if (Attribute.GetCustomAttribute(p, Serving ? typeof(WriteOnlyAttribute) : typeof(ReadOnlyAttribute)) == null)
                {
                    value = p.GetValue(this, null);
                    writer.Write(p.PropertyType, value);
                }
            }
        }

        public void UnMarshal(MessageReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            object value;
            foreach (PropertyInfo p in GetProperties())
            {
                if (Attribute.GetCustomAttribute(p, Serving ? typeof(ReadOnlyAttribute) : typeof(WriteOnlyAttribute)) == null)
                {
                    value = reader.Read(p.PropertyType);
                    p.SetValue(this, value, null);
                }
            }
            PostUnmarshalStep();
        }
    }
}
