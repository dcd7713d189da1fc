/*
 * Property validator that rejects strings containing any character of the string given to the
 * constructor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InvalidCharactersAttribute : ValidationAttribute
    {
        private readonly string _invalidCharacters;

        public InvalidCharactersAttribute(string invalidCharacters)
        {
            _invalidCharacters = invalidCharacters;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null and empty strings pass; a value that is not a string throws on this cast.
            var valueResult = (string) value;
            if (string.IsNullOrEmpty(valueResult))
                return null;
            // Each character is checked on its own, so with "<>" the value "a<b" fails and "ab"
            // passes; the error lists the whole forbidden set.
            if (valueResult.IndexOfAny(_invalidCharacters.ToCharArray()) == -1)
                return null;
            return new ValidationResult(Resources.InvalidCharsInString(_invalidCharacters));
        }
    }
}
