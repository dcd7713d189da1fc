using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// Accepts letters, digits, dot, underscore and hyphen. The star quantifier lets an empty
    /// string match.
    /// </summary>
    public sealed class AlphanumericIdAttribute : RegularExpressionAttribute
    {
        private const string IdRegEx = @"^[a-zA-Z0-9\._-]*$";

        public AlphanumericIdAttribute() : base(IdRegEx)
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) // for API Validation
        {
            // add a mark to error message to tell it from other error (not match regex pattern)
            var result = base.IsValid(value, validationContext);
            // The suffix lets callers tell this failure apart from other errors of the same kind.
            if (result != null && result != ValidationResult.Success)
                result.ErrorMessage += " NewValidationMark";
            return result;
        }
    }
}
