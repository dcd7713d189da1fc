using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// This class has a validation function of string in order to prevent Cross-Site Scripting (XSS) attacks.
    /// By default it rejects with script and some special characters.
    /// The Settings allowedString and disallowedstring are used to fine tune the filter.
    /// This class uses AntiXssAttribute to validate each item.
    /// Having a separate class for validation on enumerable is because,
    /// we want the base attribute class to be usable as a standalong class for validation on single string.
    /// </summary>
    public sealed class AntiXssEnumerableAttribute : ValidationAttribute
    {
        /// <summary>
        /// A list of strings which are not rejected by the Anti XSS Filter.
        /// Seperated with a comma.
        /// </summary>
        public string AllowedStrings { get; set; }

        /// <summary>
        /// A list of strings which are rejected by the Anti XSS Filter.
        /// Seperated with a comma.
        /// </summary>
        public string DisallowedStrings { get; set; }

        /// <summary>
        /// Null passes. A value that is not a string sequence throws instead of failing validation,
        /// because that is a misuse of the attribute.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
                return ValidationResult.Success;

            var items = value as IEnumerable<string>;
            if (items == null)
                throw new InvalidOperationException(string.Format("{0} applied to object of type {1}.", GetType(), value.GetType()));

            var converted = items.ToArray();
            // The single-string validator is given the same settings, so item checks behave
            // exactly as on a single property.
            var validator = new AntiXssAttribute
            {
                AllowedStrings = AllowedStrings,
                DisallowedStrings = DisallowedStrings,
                ErrorMessage = ErrorMessage,
                ErrorMessageResourceName = ErrorMessageResourceName,
                ErrorMessageResourceType = ErrorMessageResourceType
            };

            for (var index = 0; index < converted.Length; index++)
            {
                var item = converted[index];
                var validationResult = validator.ValidateObject(item, validationContext);
                if (validationResult != null && validationResult != ValidationResult.Success)
                {
                    // Only the first bad item is reported, with its index added, for example
                    // "Tags[2] --> message".
                    validationResult.ErrorMessage = string.Format("{0}[{1}] --> {2}", validationContext.DisplayName, index, validationResult);
                    return validationResult;
                }
            }

            return ValidationResult.Success;
        }
    }
}
