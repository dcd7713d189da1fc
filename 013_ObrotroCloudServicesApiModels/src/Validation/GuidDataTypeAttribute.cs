/*
 * Validator for GUIDs given as Guid values or strings, with optional "*" and empty-string
 * exceptions. The two IsValid overloads share these rules but differ on other types: the context
 * overload throws on the cast, and the plain overload returns false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class GuidDataTypeAttribute : ValidationAttribute
    {
        public bool AllowWildcard { get; set; }
        public bool AllowEmptyString { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A Guid value passes without checking whether it is Guid.Empty.
            if (value is Guid)
            {
                return ValidationResult.Success;
            }

            // Any type other than Guid or string throws InvalidCastException here.
            var stringValue = (string) value;
            if (stringValue == null)
            {
                return ValidationResult.Success;
            }

            // The wildcard is the exact string "*", and the empty-string exception needs an exact
            // "", so "  " still goes to parsing and fails.
            if (AllowWildcard && stringValue == "*")
            {
                return ValidationResult.Success;
            }

            if (AllowEmptyString && stringValue == String.Empty)
            {
                return ValidationResult.Success;
            }

            // Guid.TryParse accepts the usual formats, such as 32 digits with or without hyphens,
            // braces or parentheses.
            if (!Guid.TryParse(stringValue, out _))
            {
                return new ValidationResult(Resources.InvalidGuid(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }

            var dataType = value.GetType();
            if (dataType == typeof(Guid))
            {
                return true;
            }

            if (dataType == typeof(string))
            {
                var stringValue = (string) value;
                if (AllowWildcard && stringValue == "*")
                {
                    return true;
                }

                if (AllowEmptyString && stringValue == String.Empty)
                {
                    return true;
                }

                return Guid.TryParse(stringValue, out _);
            }

            return false;
        }
    }
}
