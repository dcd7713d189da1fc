/*
 * Dictionary validator that checks, in order, null against MinLength, the entry count, required
 * keys, and string values of at most 8192 characters. The first failure is returned, and every
 * failure gets " NewValidationMark" appended to its message.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DictionaryContentAttribute : ValidationAttribute
    {
        public int MaxLength { get; set; } = 1000;

        public int MinLength { get; set; } = 0;

        public string RequiredKeys { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var validationResult = IsValidInternal(value, validationContext);

            // add a mark to error message to tell it from other error (not match regex pattern)
            if (validationResult != null && validationResult != ValidationResult.Success)
                validationResult.ErrorMessage += " NewValidationMark";

            return validationResult;
        }

        private ValidationResult IsValidInternal(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                // Null is rejected as a missing field whenever MinLength is not zero, and allowed
                // otherwise.
                if (MinLength != 0)
                {
                    return new ValidationResult(
                            Resources.MissingField(validationContext.DisplayName));
                }
                return ValidationResult.Success;
            }

            // A value that is not an IDictionary throws InvalidCastException here.
            var dictionary = (IDictionary)value;

            if (dictionary.Count < MinLength)
                return new ValidationResult(
                    Resources.MinLengthFailed(validationContext.DisplayName, dictionary.Count, MinLength));

            // Unlike the minimum, the maximum is always checked, so MaxLength 0 lets only an empty
            // dictionary pass.
            if (dictionary.Count > MaxLength)
                return new ValidationResult(
                    Resources.MaxLengthFailed(validationContext.DisplayName, dictionary.Count, MaxLength));

            if (RequiredKeys != null)
            {
                // The keys are split on commas and trimmed, so "id, name" requires both "id" and
                // "name"; the first missing key is the one reported.
                var requiredKeys = RequiredKeys.Split(new[] { ',' }).Select(s => s.Trim());

                foreach (var key in requiredKeys)
                {
                    if (!dictionary.Contains(key))
                        return new ValidationResult(
                            Resources.MissingKey(validationContext.DisplayName, key));
                }
            }

            // Only string values are measured; keys and values of other types are not
            // length-checked.
            foreach (var entryValue in dictionary.Values)
            {
                if (entryValue is string s && s.Length > 8192)
                    return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName, s.Length, 8192));
            }

            return ValidationResult.Success;
        }
    }
}
