/*
 * Validator for sequences of string key/value pairs that checks the pair count and then each key
 * and value length. Each limit is off while it is zero or less. Errors name the field, a shortened
 * form of the key, and whether the key or the value failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    public sealed class DictionaryItemLengthAttribute : ValidationAttribute
    {
        public int KeyMinLength { get; set; }

        public int KeyMaxLength { get; set; }

        public int ValueMinLength { get; set; }

        public int ValueMaxLength { get; set; }

        public int MinLength { get; set; }
        
        public int MaxLength { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null passes, and a type that is not a sequence of string pairs throws
            // InvalidOperationException instead of failing validation.
            if (value == null)
                return null;

            var items = value as IEnumerable<KeyValuePair<string, string>>;
            if (items == null)
                throw new InvalidOperationException(string.Format("{0} applied to object of type {1}.", GetType(), value.GetType()));

            // The sequence is enumerated twice, once here to count it and again by ToArray below.
            var count = items.Count();

            
            if (MinLength > 0 && count < MinLength)
                return new ValidationResult(Resources.MinLengthFailed(validationContext.DisplayName, count, MinLength));
            
            if (MaxLength > 0 && count > MaxLength)
                return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName, count, MaxLength));


            var converted = items.ToArray();

            for (var index = 0; index < converted.Length; index++)
            {
                var item = converted[index];
                // A null key or value counts as length 0, so it fails any positive minimum.
                var keyLength = item.Key?.Length ?? 0;
                var valueLength = item.Value?.Length ?? 0;
                // The key shown in messages is cut to KeyMaxLength, or to 10 when that limit is
                // off, with "..." added if it was cut; a 12-character key "abcdefghijkl" with no
                // key limit shows as "abcdefghij...".
                var displayKey = (item.Key ?? String.Empty).Substring(0, Math.Min(keyLength, KeyMaxLength > 0 ? KeyMaxLength : 10)) + (Math.Min(keyLength, KeyMaxLength > 0 ? KeyMaxLength : 10) < keyLength ? "..." : String.Empty);

                // For each pair the checks run in the order key minimum, key maximum, value
                // minimum, value maximum, and the first failing pair stops the loop.
                if (KeyMinLength > 0 && keyLength < KeyMinLength)
                {
                    return new ValidationResult(Resources.MinLengthFailed(validationContext.DisplayName + "['" + displayKey + "'].Key", keyLength, KeyMinLength));
                }

                if (KeyMaxLength > 0 && keyLength > KeyMaxLength)
                {
                    return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName + "['" + displayKey + "'].Key", keyLength, KeyMaxLength));
                }

                if (ValueMinLength > 0 && valueLength < ValueMinLength)
                {
                    return new ValidationResult(Resources.MinLengthFailed(validationContext.DisplayName + "['" + displayKey + "'].Value", valueLength, ValueMinLength));
                }

                if (ValueMaxLength > 0 && valueLength > ValueMaxLength)
                {
                    return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName + "['" + displayKey + "'].Value", valueLength, ValueMaxLength));
                }
            }

            return null;
        }
    }
}
