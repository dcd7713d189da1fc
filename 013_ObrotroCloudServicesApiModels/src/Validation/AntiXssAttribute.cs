using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.Encodings.Web;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// Attribute to check for Antixss.
    /// The goal of the AntiXSS library is to prevent Cross-Site Scripting (XSS) attacks.
    /// By default it rejects with script and some special characters.
    /// The Settings allowedString and disallowedstring are used to fine tune the filter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AntiXssAttribute : ValidationAttribute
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
        /// Always reports the value as valid; the check runs when a validation context is given.
        /// </summary>
        /// <returns>
        /// Always true.
        /// </returns>
        /// <param name="value">The object to be validated.</param>
        public override bool IsValid(object value)
        {
            // Without a context nothing is checked, so validation has to go through the context
            // overload to reject input.
            return true;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) // for API validation
        {
            return ValidateObject(value, validationContext);
        }

        internal ValidationResult ValidateObject(object value, ValidationContext validationContext)
        {

            // Null defers to the base check, so null alone never triggers the XSS message.
            if (value == null)
            {
                return base.IsValid(null, validationContext);
            }

            //Characters of the Unicode category OtherLetter are allowed, so they are removed before encoding.
            value = new string(value.ToString().Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.OtherLetter).ToArray());
            var encodedValue = HtmlEncoder.Default.Encode(value.ToString());

            if (!value.ToString().Equals(encodedValue))
            {
                // Encoded forms of allowed strings are turned back into the raw text. If the value
                // then matches its own encoding, only allowed strings caused the difference. For
                // example, with AllowedStrings "&", the value "a&b" encodes to "a&amp;b" and is
                // restored to "a&b".
                encodedValue = GetAllowedStrings()
                    .Aggregate(encodedValue,
                        (current,
                                allowedString) =>
                            current.Replace(allowedString.Value, allowedString.Key));

                // Some character that is not allowed would still be escaped, so the value is
                // rejected.
                if (!value.ToString().Equals(encodedValue))
                {
                    return new ValidationResult(
                        SetErrorMessage(validationContext));
                }
            }

            // Disallowed strings are checked even when encoding changed nothing. The match is a
            // case-sensitive substring test on the value after OtherLetter removal.
            if (!string.IsNullOrWhiteSpace(DisallowedStrings) &&
                DisallowedStrings.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .Any(x => value.ToString().Contains(x)))
            {
                return new ValidationResult(SetErrorMessage(validationContext));
            }

            return base.IsValid(value, validationContext);
        }

        /// <summary>
        /// Duplicates are dropped before ToDictionary, which would otherwise throw on a repeated
        /// key.
        /// </summary>
        private IReadOnlyDictionary<string, string> GetAllowedStrings()
        {
            if (string.IsNullOrWhiteSpace(AllowedStrings))
                return new Dictionary<string, string>();

            return AllowedStrings.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Distinct()
                .ToDictionary(s => s, s => HtmlEncoder.Default.Encode(s));
        }

        /// <summary>
        /// A resource-based message wins over ErrorMessage, and the built-in message naming the
        /// field is the fallback.
        /// </summary>
        private string SetErrorMessage(ValidationContext validationContext)
        {
            if (!string.IsNullOrEmpty(ErrorMessageResourceName) && ErrorMessageResourceType != null)
            {
                return new ResourceManager(ErrorMessageResourceType).GetString(ErrorMessageResourceName, CultureInfo.CurrentCulture);
            }
            else
            {
                return string.IsNullOrEmpty(this.ErrorMessage)
                             ? Resources.AntiXssFailed(validationContext.DisplayName)
                             : this.ErrorMessage;
            }
        }
    }
}
