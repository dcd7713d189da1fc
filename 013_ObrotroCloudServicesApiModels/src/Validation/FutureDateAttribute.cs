/*
 * Property validator that allows null and otherwise requires a DateTime later than the local
 * DateTime.Now.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FutureDateAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return null;
            }

            // The value must be a DateTime, or the unboxing cast throws; a value equal to the
            // current time counts as not in the future.
            if ((DateTime)value <= DateTime.Now)
            {
                return new ValidationResult(Resources.FutureDateRequired);
            }

            return null;
        }
    }
}
