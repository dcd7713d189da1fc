/*
 * Holds the culture name used as the default, as a compile-time constant.
 */
namespace Obrotro.AspNetCore.Common
{
    public static class LocaleInfo
    {
        public const string DefaultCulture = "en-US";
    }
}
