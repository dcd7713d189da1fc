/*
 * Holds the default culture name as the constant en-US.
 */
namespace Obrotro.CloudServices.AspNetCore.Common
{
    public static class LocaleInfo
    {
        public const string DefaultCulture = "en-US";
    }
}
