using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    public sealed class CustomerIdAttribute : RegularExpressionAttribute
    {
        private const string CustomerIdRegEx = @"^[a-zA-Z0-9]{1,12}$";
        /// <summary>
        /// The alternation is not grouped, so the wildcard form accepts any value that starts with
        /// 1 to 12 alphanumerics or ends with "*".
        /// </summary>
        private const string CustomerIdAllowWildcardRegEx = @"^[a-zA-Z0-9]{1,12}|\*$";

        public CustomerIdAttribute(bool allowWildcard = false)
            : base(allowWildcard ? CustomerIdAllowWildcardRegEx : CustomerIdRegEx)
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext) // for API validation
        {
            // The suffix marks the failure as coming from this check.
            var result = base.IsValid(value, validationContext);
            if (result != null && result != ValidationResult.Success)
                result.ErrorMessage += " NewValidationMark";
            return result;
        }
    }
}
