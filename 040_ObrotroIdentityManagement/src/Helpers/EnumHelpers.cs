using System;
using System.Text.RegularExpressions;

namespace Obrotro.IdentityManagement.Helpers
{
    /// <summary>
    /// Lenient parsing of enum values.
    /// </summary>
    public static class EnumHelpers
    {
        /// <summary>
        /// Get the enum value based upon the space free lower case string value.
        /// A relaxed parsing doesn't throw an exception but rather returns the the pre-set default value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="value">lower case non spaced value of enum.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns></returns>
        public static T GetValue<T>(string value, T defaultValue) where T : struct
        {
            try
            {
                // Whitespace is stripped and the parse ignores case, so "Post Login" parses as
                // PostLogin. A null value throws inside the try and yields the default. Numeric
                // strings still parse, even if they are not defined members.
                return Enum.TryParse(Regex.Replace(value.ToLowerInvariant(), @"\s+", string.Empty), true, out T flowType) ? flowType : defaultValue;
            }
            catch
            {
                // Any failure returns the default; callers cannot tell bad input from the default
                // value.
                return defaultValue;
            }
        }
    }
}
