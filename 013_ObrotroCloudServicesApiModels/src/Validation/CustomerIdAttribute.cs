/*
 * Validator for customer ids, checked by regular expression: without a wildcard the value must be
 * 1 to 12 ASCII letters or digits, so "abc123" passes and "abc-123" fails. When the check fails, "
 * NewValidationMark" is added to the message so callers can tell these errors apart.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    public sealed class CustomerIdAttribute : RegularExpressionAttribute
    {
        private const string CustomerIdRegEx = @"^[a-zA-Z0-9]{1,12}$";
        private const string CustomerIdAllowWildcardRegEx = @"^[a-zA-Z0-9]{1,12}|\*$";

        // 008 passes deeperValidation/isLowerCaseValidationRequired, always as false: the pattern check alone.
        public CustomerIdAttribute(bool allowWildcard = false, bool deeperValidation = false, bool isLowerCaseValidationRequired = false)
            : base(allowWildcard ? CustomerIdAllowWildcardRegEx : CustomerIdRegEx)
        {
            // These two flags are only stored and exposed; the checks in this class never read
            // them.
            DeeperValidation = deeperValidation;
            IsLowerCaseValidationRequired = isLowerCaseValidationRequired;
        }

        public bool DeeperValidation { get; }

        public bool IsLowerCaseValidationRequired { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) // for API validation
        {
            var result = base.IsValid(value, validationContext);
            // ValidationResult.Success is null, so this fires only on a real failure.
            if (result != null && result != ValidationResult.Success)
                result.ErrorMessage += " NewValidationMark";
            return result;
        }
    }
}
