namespace Obrotro.XenApp.Core
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.Serialization;

    using Obrotro.Diagnostics;

    /// <summary>
    /// Defines static methods to serialize an object:
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="GetObjectData(object, SerializationInfo, StreamingContext)"/></description>
    /// </item>
    /// </list>
    /// and to deserialize an object:
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="SetObjectData(object, SerializationInfo, StreamingContext)"/></description>
    /// </item>
    /// </list>
    /// </summary>
    internal static class Serialization
    {
        /// <summary>
        /// Serializes the state of an object into the given <see cref="SerializationInfo" />.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="info"> The <see cref="SerializationInfo" /> object that will hold the serialized data.</param>
        /// <param name="context">The destination <see cref="StreamingContext" />.</param>
        /// <exception cref="ArgumentNullException">Thrown if obj or info is <b>null</b>.</exception>
        public static void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            var type = obj.GetType();

            foreach (var member in FormatterServices.GetSerializableMembers(type, context))
            {
                // GetSerializableMembers returns fields only, so this cast holds.
                var fieldInfo = (FieldInfo)member;
                // Entries are keyed by field name, the same key SetObjectData reads. Renaming a
                // field makes data written before the rename fail to load for that field.
                info.AddValue(fieldInfo.Name, fieldInfo.GetValue(obj));
            }
        }

        /// <summary>
        /// Deserializes the state of an object into the given <see cref="SerializationInfo" />.
        /// </summary>
        /// <param name="obj">The object to be deserialized.</param>
        /// <param name="info"> The <see cref="SerializationInfo" /> object that holds the serialized data.</param>
        /// <param name="context">The source <see cref="StreamingContext" />.</param>
        /// <exception cref="ArgumentNullException">Thrown if obj or info is <b>null</b>.</exception>
        /// <returns>
        /// This function returns <see cref="MemberInfo" /> array. Basically it's an array of those <see cref="FieldInfo" /> objects for which
        /// the deserialization failed.
        /// </returns>
        public static MemberInfo[] SetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            ArrayList failedDeserializationList = new ArrayList();

            Type type = obj.GetType();
            foreach (var mbr in FormatterServices.GetSerializableMembers(type, context))
            {
                FieldInfo fieldInfo = (FieldInfo)mbr;
                try
                {
                    // info.GetValue throws SerializationException when no entry has this field's
                    // name, and that is caught below. A value that cannot be converted to the
                    // field type, or a failing SetValue, throws other exceptions that are not
                    // caught and end the whole load.
                    fieldInfo.SetValue(obj, info.GetValue(fieldInfo.Name, fieldInfo.FieldType));
                }
                catch (SerializationException)
                {
                    //// Log the error and add the name of the failed field to the list of failed fields
                    LocalTrace.Instance.TraceErr("Failed to get serialised information for field {0} on object of type {1}", fieldInfo.Name, type.FullName);
                    // The field keeps whatever value it held before this call. The loop goes on,
                    // so one missing entry does not stop the remaining fields from loading.
                    failedDeserializationList.Add(fieldInfo);
                }
            }

            // Returns an empty array, never null, when every field loaded.
            return (MemberInfo[])failedDeserializationList.ToArray(typeof(MemberInfo));
        }
    }
}
