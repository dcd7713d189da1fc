/*
 * Enum validator for enum values or their names as strings, with optional wildcard, numeric and
 * case-insensitive matching. The constructor caches the enum's member names, leaving out the
 * TolerantEnumConverter undefined name, and both IsValid overloads run the same steps: the context
 * overload returns a message, the other a plain bool.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Obrotro.CloudServices.ApiModels.JsonConverters;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class CustomEnumAttribute : ValidationAttribute
    {
        private readonly Type _type;
        private readonly string[] _names;

        public CustomEnumAttribute(Type type)
        {
            _type = type;
            // Names are compared ignoring case, so a member named "undefined" or "UNDEFINED" is
            // also left out of the accepted list and of the error text.
            _names = Enum.GetNames(type)
                            .Where(n => !n.Equals(TolerantEnumConverter.UndefinedName, StringComparison.OrdinalIgnoreCase))
                            .ToArray();
        }

        public bool Required { get; set; }

        public bool AllowIntValues { get; set; }

        public bool AllowWildcard { get; set; }

        public bool IgnoreCase { get; set; }


        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // An actual enum value is valid only if it equals a defined member, so (Color)99
            // fails; this branch looks up the name on the value's own type, not on the type given
            // to the constructor.
            if (value != null && value.GetType().IsEnum)
            {
                var valueResult = Enum.GetName(value.GetType(), value);
                return valueResult == null ? new ValidationResult(Resources.InvalidEnumField(validationContext.DisplayName, string.Join(",", _names))) : null;
            }

            // Any value that is neither an enum nor a string throws InvalidCastException here.
            var stringValue = (string)value;

            if (string.IsNullOrWhiteSpace(stringValue) && Required)
                return new ValidationResult(Resources.MissingField(validationContext.DisplayName));

            // Null passes when not Required, but an empty or whitespace string that is not
            // Required goes on and fails, since no member name matches it.
            if (stringValue == null)
                return null;

            if (AllowWildcard && stringValue.Equals("*", StringComparison.OrdinalIgnoreCase))
                return null;

            // With AllowIntValues, "2" becomes the name of the member whose value is 2; with no
            // such member, Enum.Parse still gives 2 and "2" matches nothing.
            if (AllowIntValues)
                stringValue = TryGetFromInt(stringValue);

            // Without IgnoreCase, "red" fails against "Red"; the error lists the cached names and
            // adds "*" when wildcards are allowed.
            return _names.FirstOrDefault(s => string.Equals(s, stringValue, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) != null
                ? null
                : new ValidationResult(Resources.InvalidEnumField(validationContext.DisplayName, string.Join(",", AllowWildcard ? _names.Concat(new[] { "*" }) : _names)));
        }

        public override bool IsValid(object value)
        {
            if (value != null && value.GetType().IsEnum)
            {
                var valueResult = Enum.GetName(value.GetType(), value);
                return valueResult != null;
            }

            var stringValue = (string)value;

            if (string.IsNullOrWhiteSpace(stringValue) && Required)
                return false;

            if (stringValue == null || AllowWildcard && stringValue.Equals("*", StringComparison.OrdinalIgnoreCase))
                return true;

            if (AllowIntValues)
                stringValue = TryGetFromInt(stringValue);

            return _names.FirstOrDefault(s => string.Equals(s, stringValue, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) != null;
        }

        public string ValidValues => _names == null ? null : string.Join(", ", _names);

        /// <summary>
        /// Any exception from Enum.Parse is swallowed, and the input is returned unchanged so it
        /// simply fails to match a name.
        /// </summary>
        private string TryGetFromInt(string stringValue)
        {
            try
            {
                if (!int.TryParse(stringValue, out var intValue))
                    return stringValue;

                stringValue = Enum.Parse(_type, intValue.ToString()).ToString();

                return stringValue;
            }
            catch (Exception)
            {
                /* do nothing */
            }

            return stringValue;
        }
    }
}
