using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.JsonConverters
{
    /// <summary>
    /// This class allows us to convert, on serialization (to JSON), enums to their string representations,
    /// or, on deserialization, convert strings to enums. In order to support strict validation, additional code was added to this class
    /// which will check the string being deserialized and, if it corresponds to an internal 'undefined value', an exception
    /// will be thrown (just as if standard deserialization was being done)
    /// </summary>
    public sealed class TolerantEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// The name is matched case-insensitively, and only when the value cannot be unboxed as an
        /// int.
        /// </summary>
        public static readonly string UndefinedName = "Undefined";
        /// <summary>
        /// int.MaxValue is the reserved sentinel, so an enum member with that value is never read
        /// or written.
        /// </summary>
        public static readonly int UndefinedValue = int.MaxValue;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The base converter resolves names and numbers first; the check runs on its result,
            // so "undefined", "UNDEFINED" and 2147483647 are all rejected when they map to the
            // sentinel.
            var val = base.ReadJson(reader, objectType, existingValue, serializer);
            if (IsUndefined(val))
            {
                throw new JsonSerializationException($"The value '{val}' is not valid for {objectType.Name}.");
            }
            return val;
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Checked before writing so nothing partial reaches the writer when the value is
            // rejected.
            if (IsUndefined(value))
            {
                throw new JsonSerializationException($"The value '{value}' is not valid.");
            }
            base.WriteJson(writer, value, serializer);
        }

        public static bool IsUndefined(object value)
        {
            // A null value, as from a JSON null read into a nullable enum, passes through
            // unchecked.
            if (value == null)
            {
                return false;
            }

            try
            {
                // Unboxing to int works only for a boxed int or an int-backed enum. Other types,
                // such as a long-backed enum or a string, throw and fall into the catch.
                if ((int)value == UndefinedValue)
                    return true;
            }
            catch
            {
                // Fallback for values that are not int-backed: compares the text form with
                // UndefinedName, ignoring case.
                if (value.ToString().Equals(UndefinedName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
