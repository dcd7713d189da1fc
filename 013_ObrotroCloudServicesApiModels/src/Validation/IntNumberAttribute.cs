using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// This attribute if for simple integer validation
    /// While stronger typing with int will work for most cases for .net apis,
    /// it is less usefull for restapis since bad data would fail at a lower level 
    /// and not get converted into model unit tests can then not isolate these problems 
    /// and assert on a better error message
    /// </summary>
    public sealed class IntNumberAttribute : RegularExpressionAttribute
    {
        /// <summary>
        /// Only unsigned digits match, with no sign and no length limit, so the text can be too
        /// large for an int. Null passes through the base check.
        /// </summary>
        private const string IntNumberRegEx = @"^[0-9]+$";

        public IntNumberAttribute()
            : base(IntNumberRegEx)
        {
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
