/*
 * Validator for sequences of strings that checks each item's length against MinLength and
 * MaxLength, each off while zero or less, and reports the first failing item by index, such as
 * "Tags[2]".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    public sealed class EnumerableItemLengthAttribute : ValidationAttribute
    {
        public int MinLength { get; set; }

        public int MaxLength { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null passes, but a value that is not a sequence of strings throws
            // InvalidOperationException.
            if (value == null)
                return null;

            var items = value as IEnumerable<string>;
            if (items == null)
                throw new InvalidOperationException(string.Format("{0} applied to object of type {1}.", GetType(), value.GetType()));

            var converted = items.ToArray();

            for (var index = 0; index < converted.Length; index++)
            {
                var item = converted[index];

                // A null item counts as length 0, so with MinLength 1 it fails.
                var length = item?.Length ?? 0;

                if (MinLength > 0 && length < MinLength)
                {
                    return new ValidationResult(Resources.MinLengthFailed(string.Format("{0}[{1}]", validationContext.DisplayName, index), length, MinLength));
                }

                if (MaxLength > 0 && length > MaxLength)
                {
                    return new ValidationResult(Resources.MaxLengthFailed(string.Format("{0}[{1}]", validationContext.DisplayName, index), length, MaxLength));
                }
            }

            return null;
        }
    }
}
