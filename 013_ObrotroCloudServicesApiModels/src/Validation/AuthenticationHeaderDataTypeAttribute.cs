/*
 * Property validator for authentication header strings: blank input passes, and any other string
 * must parse as an AuthenticationHeaderValue, such as "Bearer abc".
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Headers;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AuthenticationHeaderDataTypeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The cast throws InvalidCastException if the attribute sits on a property that is not
            // a string.
            var valueResult = (string)value;
            // Null, empty and whitespace-only values count as valid, because null is what
            // ValidationResult.Success stands for.
            if (string.IsNullOrWhiteSpace(valueResult))
                return null;
            if (AuthenticationHeaderValue.TryParse(valueResult, out var _))
                return null;

            return new ValidationResult(Resources.InvalidAuthenticationHeader);
        }
    }
}
