/*
 * Holds anchored regex patterns; NonHtml matches any string, even empty, lacking <, >, :, / or \.
 */
namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public static class SanitizeRegex
    {
        public const string NonHtml = @"^[^<>\:\/\\]*$";
        public const string Email = @"^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9_-]+(\.[a-zA-Z0-9_.-]+)?$";
    }
}
