/*
 * Reads the "language" cookie from request headers and maps it to a locale. The workspace table
 * knows more languages than the default one. The result is empty when there is no Cookie header or
 * no language cookie. It is en-US when the cookie is empty or its language is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.IdentityManagement.Helpers
{
    public static class LocalizationHelpers
    {
        private const char CookieListSeparator = ';';
        private const char CookieValueSeparator = '=';

        private const string LanguageCookieName = "language";
        private const string DefaultLocale = "en-US";
        private static readonly Dictionary<string, string> LanguageToLocaleMaps = new Dictionary<string, string>
        {
            {"de", "de-DE"},
            {"en", "en-US"},
            {"fr", "fr-FR"},
            {"es", "es-ES"},
            {"ja", "ja-JP"}
        };

        private static readonly Dictionary<string, string> WsLanguageToLocaleMaps = new Dictionary<string, string>
        {
            {"de", "de-DE"},
            {"en", "en-US"},
            {"fr", "fr-FR"},
            {"es", "es-ES"},
            {"ja", "ja-JP"},
            {"nl", "nl-NL"},
            {"zh", "zh-CN"},
            {"pt", "pt-BR"},
            {"it", "it-IT"}
        };

        public static string ReadLocale(IDictionary<string, string[]> requestHeaders, bool forWorkspace = false)
        {
            // Null headers or a missing Cookie key both give a null cookie string; only the first
            // Cookie header value is parsed.
            var cookieString = requestHeaders != null &&
                               !requestHeaders.ContainsKey("Cookie")
                               ? null
                               : requestHeaders?["Cookie"]?.FirstOrDefault();

            var cookies = ToCookiesDictionary(cookieString);

            if (cookies == null) return string.Empty;

            return !cookies.ContainsKey(LanguageCookieName) ? string.Empty : MapLanguageToLocale(cookies[LanguageCookieName], forWorkspace);
        }

        private static IDictionary<string, string> ToCookiesDictionary(string cookieString)
        {
            if (string.IsNullOrEmpty(cookieString)) return null;

            var cookies = new Dictionary<string, string>();

            foreach (var cookieValuePair in cookieString.Split(CookieListSeparator))
            {
                // The name is the first part and the value the last, so "a=b=c" gives value "c". A
                // bare "flag" with no '=' gets "flag" as both its name and its value.
                var cookieValueParts = cookieValuePair.Split(CookieValueSeparator);
                var cookieName = cookieValueParts.FirstOrDefault()?.Trim();
                var cookieValue = cookieValueParts.LastOrDefault()?.Trim();

                if (!String.IsNullOrEmpty(cookieName))
                {
                    // On a duplicate cookie name, for example "language=en;
                    // language=fr", the first occurrence is kept.
                    if (!cookies.ContainsKey(cookieName)) cookies.Add(cookieName, cookieValue);
                }
            }

            return cookies;
        }

        private static string MapLanguageToLocale(string language, bool forWorkspace = false)
        {
            if (string.IsNullOrEmpty(language))
            {
                return DefaultLocale;
            }
            if (forWorkspace)
            {
                // Lookups are case-sensitive, so "FR" is not found and falls back to en-US.
                return !WsLanguageToLocaleMaps.ContainsKey(language) ? DefaultLocale : WsLanguageToLocaleMaps[language];
            }
            return !LanguageToLocaleMaps.ContainsKey(language) ? DefaultLocale : LanguageToLocaleMaps[language];
        }
    }
}
