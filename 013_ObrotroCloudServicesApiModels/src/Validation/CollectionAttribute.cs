/*
 * Collection validator that checks, in order, whether null or empty is allowed, the item count
 * against MinLength and MaxLength, and that no string item is longer than 8192 characters. The
 * first failed check is returned, and null means success.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CollectionAttribute : ValidationAttribute
    {
        public int MaxLength { get; set; } = 1000;

        public int MinLength { get; set; } = 0;

        public bool AllowEmpty { get; set; } = true;
        public bool AllowNull { get; set; } = true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A value that does not implement IEnumerable makes this cast throw; the items are
            // copied into a list so they can be counted and walked again.
            var collection = ((IEnumerable)value)?.Cast<object>().ToList();

            if (collection == null)
            {
                // With AllowEmpty false, null is rejected even when AllowNull is true.
                if (!AllowNull || !AllowEmpty)
                    return new ValidationResult(validationContext.DisplayName + " cannot be null");
            }
            else if (collection.Count == 0 && !AllowEmpty)
            {
                return new ValidationResult(validationContext.DisplayName + " cannot be an empty collection");
            }

            if (collection == null)
                return null;

            // A limit of zero or less turns that bound off; the defaults check only the maximum of
            // 1000.
            if (MinLength > 0 && collection.Count < MinLength)
                return new ValidationResult(Resources.MinLengthFailed(validationContext.DisplayName, collection.Count, MinLength));


            if (MaxLength > 0 && collection.Count > MaxLength)
                return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName, collection.Count, MaxLength));

            foreach (var item in collection)
            {
                // Only string items are measured; other item types are never length-checked.
                if (item is string s && s.Length > 8192)
                    return new ValidationResult(Resources.MaxLengthFailed(validationContext.DisplayName, s.Length, 8192));
            }

            return null;
        }
    }
}
