using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// Specifies that a data field must not contain any of the specified strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InvalidSubstringAttribute : ValidationAttribute
    {
        private readonly string[] _invalidSubstrings;
        public InvalidSubstringAttribute(params string[] invalidSubstrings)
        {
            _invalidSubstrings = invalidSubstrings;
        }

        /// <summary>
        /// Null and empty strings pass here, so pair with Required when a value must be present.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The direct cast throws InvalidCastException if the attribute is put on a non-string
            // property.
            var stringValue = (string)value;
            
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            // Matching is ordinal and case-insensitive, so "ABC" is rejected when "abc" is listed.
            if (_invalidSubstrings.Any(s => stringValue.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return new ValidationResult(Resources.InvalidSubstrings(validationContext.DisplayName, string.Join(", ", _invalidSubstrings)));
            }

            return null;
        }
    }


    /// <summary>
    /// Specifies that each key in list must be unique.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ListUniqueKeysAttribute : ValidationAttribute
    {
        private readonly string _key;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in IF")]
        public ListUniqueKeysAttribute(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            _key = key;
        }

        public bool IgnoreIfNullOrEmpty { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return null;
            }

            // Each item maps to a key built from its property path, and the value must implement
            // IList.
            List<string> keys = ((IList)value).Cast<object>().Select(item => GetKey(item)).ToList();

            // When set, items whose key is empty drop out, so several items lacking every key part
            // do not count as duplicates.
            if (IgnoreIfNullOrEmpty)
            {
                keys = keys.Where(k => !string.IsNullOrEmpty(k)).ToList();
            }           

            // check for duplicates
            string[] duplicates = keys.GroupBy(key => key).Where(g => g.Count() > 1).Select(y => y.Key).ToArray();
            if (duplicates.Any())
            {
                return new ValidationResult(Resources.UniqueListFailed(validationContext.DisplayName));
            }
            return null;
        }

        /// <summary>
        /// Builds a key from slash-separated property names, e.g. "Name/Type" with values "a" and
        /// "b" gives "/a/b".
        /// </summary>
        private string GetKey(object item)
        {
            string[] props = _key.Split('/');
            StringBuilder sb = new StringBuilder();
            foreach (string prop in props)
            {
                // GetProperty returns null for an unknown name, so a misspelled key path throws
                // NullReferenceException here.
                string val = item.GetType().GetProperty(prop).GetValue(item)?.ToString();
                // Null or empty parts are skipped, so values ("a", null) and ("a", "") both give
                // "/a" and collide.
                if (!string.IsNullOrEmpty(val))
                {
                    sb.Append("/" + val);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Specifies a long string.
    /// </summary>
    public sealed class LongStringAttribute : StringLengthAttribute
    {
        /// <summary>
        /// Specifies that a data field must be a long string.
        /// </summary>
        public LongStringAttribute()
            : base(8192)
        { }
    }

    /// <summary>
    /// Specifies that a data field must be a valid name.
    /// </summary>
    public sealed class NameAttribute : StringLengthAttribute
    {
        /// <summary>
        /// Default value for the string length.
        /// </summary>
        public const int DefaultMaxNameLength = 100;

        /// <summary>
        /// Specifies that a data field must be a valid name.
        /// </summary>
        public NameAttribute()
            : base(DefaultMaxNameLength)
        { }

        /// <summary>
        /// A failing length check gets " NewValidationMark" appended to its message; the same
        /// marker is added in the Id and route attributes.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            ValidationResult validationResult = base.IsValid(value, validationContext);
            if (validationResult != null && validationResult != ValidationResult.Success)
            {
                validationResult.ErrorMessage = validationResult.ErrorMessage + " NewValidationMark";
            }

            return validationResult;
        }
    }

    /// <summary>
    /// Specifies that a data field must be a valid URL that is optional.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class OptionalUrlAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the System.ComponentModel.DataAnnotations.DataTypeAttribute
        /// class.
        /// </summary>
        public OptionalUrlAttribute()
            : base(DataType.Url)
        {
            this.ErrorMessage = Resources.RawResources.UrlInvalid;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Skipping null string check.")]
        public override bool IsValid(object value)
        {
            // Non-string values become null and are therefore accepted.
            var stringValue = value as string;

            if (string.IsNullOrEmpty(stringValue))
            {
                return true;
            }

            // Only non-empty strings reach the stock Url check.
            return new UrlAttribute().IsValid(stringValue);
        }
    }

    public class RegularExpressionListAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets or sets the minimum number of items allowed in the list.
        /// </summary>
        public int MinLength { get; set; }

        /// <summary>
        /// Gets or sets the maximum items allowed in the list.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the regex for each item.
        /// </summary>
        public string ItemRegEx { get; set; }


        /// <summary>
        /// Gets or sets the maximum amount of milliseconds the regular expression match can take.
        /// </summary>
        /// <remarks>
        /// Time out occurs doesn't necessarily mean that the match fails. See <see cref="Regex"/> for details.
        /// </remarks>
        public int MatchTimeoutInMilliseconds { get; set; } = 1000;

        /// <summary>
        /// Apply the specified regular expression on each item of the list.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // With no ItemRegEx the list is not checked at all, including the length limits.
            if (value == null || string.IsNullOrEmpty(ItemRegEx))
            {
                return null;
            }

            // A list of a different element type throws rather than failing validation, since that
            // is a model-definition error.
            var list = value as IList<string>;
            if (list == null)
            {
                string message = $"{GetType()} applied to object of type {value.GetType()}. Expected instance of type {typeof(IList<string>)}.";
                throw new InvalidOperationException(message);
            }

            // A zero or negative MinLength or MaxLength turns that limit off.
            if (MinLength > 0 && list.Count < MinLength)
            {
                return new ValidationResult($"Too few items specified in {validationContext.DisplayName}. The minimum is {MinLength}.");
            }

            if (MaxLength > 0 && list.Count > MaxLength)
            {
                return new ValidationResult($"Too many items specified in {validationContext.DisplayName}. The maximum is {MaxLength}.");
            }

            // Empty items are rejected before matching, so the regex never sees them.
            if (list.Any(string.IsNullOrEmpty))
            {
                return new ValidationResult("Item cannot be null or empty.");
            }

            string[] invalidItems = list.Where(
                x =>
                {
                    // A match that exceeds MatchTimeoutInMilliseconds throws
                    // RegexMatchTimeoutException instead of counting as invalid.
                    return
                        !Regex.IsMatch(
                            x,
                            ItemRegEx,
                            RegexOptions.Compiled,
                            TimeSpan.FromMilliseconds(MatchTimeoutInMilliseconds));
                })
                .ToArray();

            if (!invalidItems.Any())
            {
                return null;
            }

            // Only the count of failing items is reported, not their values.
            return new ValidationResult($"{validationContext.DisplayName} contains {invalidItems.Length} invalid value(s).");
        }
    }

    /// <summary>
    /// Specifies that a data field must be a required unless another field is not empty.
    /// </summary>
    public sealed class RequiredIfEmptyAttribute : RequiredAttribute
    {
        private readonly string _memberName;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Checked in IF")]
        public RequiredIfEmptyAttribute(string memberName)
        {
            if (string.IsNullOrWhiteSpace(memberName))
            {
                throw new ArgumentException(nameof(memberName));
            }
            _memberName = memberName;
        }

        /// <summary>
        /// The context is needed to read the sibling member from ObjectInstance.
        /// </summary>
        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The check is skipped only when the named member is a sequence with at least one
            // element; a missing member, null, a non-enumerable value or an empty sequence still
            // requires this field.
            if ((validationContext.ObjectType.GetProperty(_memberName)?.GetValue(validationContext.ObjectInstance) as IEnumerable)?.GetEnumerator().MoveNext() == true)
            {
                return null;
            }
            return base.IsValid(value, validationContext);
        }
    }

    /// <summary>
    /// Contains a regular expression to match an Org Id.
    /// </summary>
    public sealed class OrgIdAttribute : RegularExpressionAttribute
    {
        /// <summary>
        /// Letters, digits, hyphen and underscore only; the empty string never reaches the regex,
        /// since the base attribute passes it.
        /// </summary>
        private const string OrgIdRegEx = "^[a-zA-Z0-9\\-_]+$";
        public OrgIdAttribute() : base(OrgIdRegEx) { }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var result = base.IsValid(value, validationContext);
            if (result != null && result != ValidationResult.Success)
            {
                result.ErrorMessage = result.ErrorMessage + " NewValidationMark";
            }

            return result;
        }
    }

    /// <summary>
    /// Contains a regular expression to match a Person Id.
    /// </summary>
    public sealed class PersonIdAttribute : RegularExpressionAttribute
    {
        /// <summary>
        /// Letters and digits only, with no separators.
        /// </summary>
        private const string PersonIdRegEx = "^[a-zA-Z0-9]+$";
        public PersonIdAttribute() : base(PersonIdRegEx) { }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var result = base.IsValid(value, validationContext);
            if (result != null && result != ValidationResult.Success)
            {
                result.ErrorMessage = result.ErrorMessage + " NewValidationMark";
            }

            return result;
        }
    }

    /// <summary>
    /// Contains regular expression to match Url parts (i.e. Person's Name, Org Id)
    /// </summary>
    public sealed class RouteItemAttribute : RegularExpressionAttribute
    {
        // Apply RegEx to match ONLY URL parts and not URL entire URL
        private const string IdRegEx = "^[a-zA-Z0-9\\/._-]*$";
        /// <summary>
        /// The pattern allows "/" and "." too, so values such as "a/../b" pass.
        /// </summary>
        public RouteItemAttribute() : base(IdRegEx) { }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var result = base.IsValid(value, validationContext);
            if (result != null && result != ValidationResult.Success)
            {
                result.ErrorMessage = result.ErrorMessage + " NewValidationMark";
            }

            return result;
        }
    }


    /// <summary>
    /// Specifies that a data field must be a short string.
    /// </summary>
    public sealed class ShortStringAttribute : StringLengthAttribute
    {
        /// <summary>
        /// Specifies that a data field must be a short string.
        /// </summary>
        public ShortStringAttribute()
            : base(256)
        { }
    }

    /// <summary>
    /// Specifies a url string which is validated as an absolute URI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UrlDataTypeAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets or sets a value indicating whether a null or empty value is considered invalid.
        /// </summary>
        public bool Required { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var stringValue = value as string;

            // Whitespace-only counts as missing, not as a malformed URI.
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                if (!Required)
                {
                    return ValidationResult.Success;
                }
                return new ValidationResult(Resources.MissingField(validationContext.DisplayName));
            }

            // Only absolute URIs pass; relative paths such as "/x" fail.
            if (Uri.TryCreate(stringValue, UriKind.Absolute, out Uri tmp))
            {
                return null;
            }

            return new ValidationResult(Resources.InvalidUri);
        }
    }

    /// <summary>
    /// Specifies that a data field must be a valid version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class VersionTypeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is Version)
            {
                return ValidationResult.Success;
            }

            // Any type other than Version or string throws InvalidCastException here, unlike the
            // bool overload, which returns false.
            string stringValue = (string)value;

            if (stringValue == null)
            {
                return ValidationResult.Success;
            }

            // Version.TryParse needs two to four numeric parts, so "1.2" passes and "1" fails.
            if (Version.TryParse(stringValue, out Version tmp))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(Resources.InvalidVersion);
        }

        /// <summary>
        /// Determines whether or not the specified value of the object is valid. 
        /// </summary>
        /// <param name="value">The object to validation. </param>
        /// <returns>true if the value is valid; otherwise, false.</returns>
        /// <remarks>This implementation does not consider null as an error.</remarks>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }

            Type valueType = value.GetType();
            if (valueType == typeof(Version))
            {
                return true;
            }
            else if (valueType == typeof(string) && Version.TryParse((string)value, out Version tmp))
            {
                return true;
            }
            return false;
        }
    }
}
