using System;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Helper class for serialisation and deserialisation.
    /// </summary>
    internal static class Serialization
    {
        /// <summary>
        /// Serialises a class object. This is required because DCOM doesn't recognise PowerShell serialisation.
        /// </summary>
        /// <param name="obj">The object to serialise</param>
        /// <param name="info">The serialisation information object</param>
        /// <param name="context">The serialisation context</param>
        public static void GetObjectData(object obj, SerializationInfo info, StreamingContext context) 
        {
            // Check parameters
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Process each member in the object
            Type t = obj.GetType();
            // Adds every serialisable field, including private ones, under its field name. The
            // matching SetObjectData reads the values back by those names.
            foreach (FieldInfo fi in FormatterServices.GetSerializableMembers(t, context))
            {
                info.AddValue(fi.Name, fi.GetValue(obj));
            }
        }

        /// <summary>
        /// Deserialises a class object. This is required because DCOM doesn't recognise PowerShell serialisation.
        /// </summary>
        /// <param name="obj">The object to deserialise</param>
        /// <param name="info">The serialisation information object</param>
        /// <param name="context">The serialisation context</param>
        /// <returns>An array containing members which couldn't be found in the serialised data.</returns>
        public static MemberInfo[] SetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Check parameters
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Process each member in the object
            System.Collections.ArrayList missingMembers = new ArrayList();
            Type t = obj.GetType();
            // A field missing from the data does not stop deserialisation. It is logged, left with
            // its current value, and returned to the caller in the result array.
            foreach (FieldInfo fi in FormatterServices.GetSerializableMembers(t, context))
            {
                try
                {
                    // Throws SerializationException when the name is absent. Other failures, such
                    // as a type mismatch, are not caught and propagate.
                    fi.SetValue(obj, info.GetValue(fi.Name, fi.FieldType));
                }
                catch (SerializationException)
                {
                    LocalTrace.Instance.TraceErr("Failed to get serialised information for field {0} on object of type {1}", fi.Name, t.FullName);
                    missingMembers.Add(fi);
                }
            }

            // Return missing members
            return (MemberInfo[])missingMembers.ToArray(typeof(MemberInfo));
        }
    }
}
