/*
 * String-length validator capped at 100 characters that can also reject null or whitespace values.
 * Failing results get " NewValidationMark" appended to their messages.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    public sealed class IdentifierAttribute : StringLengthAttribute
    {
        public const int DefaultMaxIdentifierLength = 100;

        public bool NotNullOrWhiteSpace { get; set; }

        public IdentifierAttribute() : base(DefaultMaxIdentifierLength)
        {
        }

        public override bool IsValid(object value)
        {
            // Null passes the length check unless NotNullOrWhiteSpace is set, and then null, ""
            // and "  " all fail.
            if (NotNullOrWhiteSpace && string.IsNullOrWhiteSpace(value as string))
            {
                return false;
            }

            return base.IsValid(value);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) // for API validation
        {
            // add a mark to error message to tell it from other error (not match regex pattern)
            var result = base.IsValid(value, validationContext);
            if (result != null && result != ValidationResult.Success)
                result.ErrorMessage += " NewValidationMark";
            return result;
        }
    }
}
