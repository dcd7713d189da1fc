/*
 * Property validator for boolean text: null or empty passes, and anything else must be accepted by
 * bool.TryParse.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BoolDataTypeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var valueResult = (string)value;
            if (string.IsNullOrEmpty(valueResult))
                return null;
            // TryParse ignores case and surrounding whitespace, so "TRUE" and " false " pass,
            // while "1", "yes" and a whitespace-only string fail.
            if (bool.TryParse(valueResult, out bool _))
                return null;

            // The error names the field and lists the accepted words as "False,True".
            return new ValidationResult(Resources.InvalidValueForField(validationContext.DisplayName, $"{bool.FalseString},{bool.TrueString}"));
        }
    }
}
