/*
 * Wraps a continuation token with a geo name and unwraps it again. Unwrapping falls back to the
 * given default geo when the token is blank or carries no geo tag.
 */
using System.Text.RegularExpressions;

namespace Obrotro.CloudServices.ServiceRuntime.Strings
{
    public static class GeoHelpers
    {
       
        public static string WrapContinuationToken(string next, string currentGeo)
        {
            return $"[Geo({currentGeo}):{next}]";
        }
        public static string UnwrapContinuationToken(string defaultGeo, string next, out string currentGeo)
        {
            currentGeo = defaultGeo;
            if (string.IsNullOrWhiteSpace(next)) return next;
            // For example, "[Geo(eu):abc]" gives "abc" with currentGeo set to "eu".
            var unwrapCurrentGeoToken = Regex.Match(next, @"\[Geo\(([\w|-]+)\)\:([^]]*)\]");
            if (!unwrapCurrentGeoToken.Success || unwrapCurrentGeoToken.Groups.Count < 3) return next;
            currentGeo = unwrapCurrentGeoToken.Groups[1].Value;
            return unwrapCurrentGeoToken.Groups[2].Value;
        }
    }
}
