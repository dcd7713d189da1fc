/*
 * Property validator that requires a string that DateTimeOffset.TryParse accepts under the current
 * culture's rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class DataTimeOffsetTypeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value makes TryParse return false, so a missing value fails, unlike in most
            // validators here.
            if (DateTimeOffset.TryParse((string)value, out _))
            {
                return null;
            }
            return new ValidationResult(Resources.InvalidDateTimeOffset);
        }
    }
}
