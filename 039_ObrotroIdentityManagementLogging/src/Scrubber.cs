using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Replaces whole log lines that look like they assign a value to a secret-like name.
    /// Configuration is held in static fields and set by the first instance only.
    /// </summary>
    public class Scrubber
    {
        /// <summary>
        /// This regex will help in identifying the entire scrubbing keyword.
        /// e.g.: for Input - password, it can match: ClientPassword, Pass_assistancepwd. It WILL NOT match: pass.
        /// This regex identifies the word by the presence of whitespace before and after the scrubbing keyword. The \w* after the scrubbing keyword will
        /// ensure that bigger strings are also scrubbed, e.g.: for Input - password, it can match: e.g.: pwdIndicator, Break-password etc.
        /// The whitespace can be both horizontal and vertical space as a single string in the log can contain a number of spaces.
        /// e.g.: X-Original-Authorization where the string is spread across multiple lines.
        /// One expected scenario which this regex will not match is: Authorization : apikey.
        /// Reason being, though we are removing all the white spaces in the NW log formatter, \w doesn't allow ':' inside the char pattern.
        /// Cannot add : inside the pattern as it can then match non-intended sub-strings. e.g.: key in the string: "trumpet:"
        /// The regex have correctly matches:         
        ///     password='Mac'
        ///     password - test
        ///     clientPasswordTest = 234567
        ///     password
        ///         -
        ///         x1wod2=fgh
        ///     “pass”
        ///         :
        ///         dfgd4456
        ///     key	=
        ///         12345
        ///     k3y-head3r
        ///         -
        ///         test
        ///         -
        ///         key1
        ///         =
        ///         123
        ///     x-obrotro-apikey1:
        ///         qvo092389889
        ///     ah56idkey1:
        ///         456asaaccc65ssasas987
        ///
        /// The regex doesn't match the following scenarios, as expected:
        ///     Authorization : apikey
        ///     ObrotroClientKey :token
        /// </summary>
        private static Regex[] _keywordRegexs;

        private static readonly List<string> DefaultKeywordsToScrubMessage = new List<string>
                                                                                {
                                                                                    "pass",
                                                                                    "pwd",
                                                                                    "password",
                                                                                    "authorization",
                                                                                    "secret",
                                                                                    "key",
                                                                                    "token",
                                                                                    "hash",
                                                                                    "x509"
                                                                                };

        private static readonly List<string> DefaultFalsePositiveKeywordsNotToScrubMessage = new List<string>
                                                                                                {
                                                                                                    "ObrotroConsistencyToken"
                                                                                                };

        private static readonly List<string> DefaultPropertiesToPreserveWhenScrubbing = new List<string>
                                                                                            {
                                                                                                "RoleId",
                                                                                                "RoleName",
                                                                                                "application",
                                                                                                "service",
                                                                                                "EventTime",
                                                                                                "ServiceName",
                                                                                                "LoggingType",
                                                                                                "DeploymentId",
                                                                                                "Version",
                                                                                                "CustomerId",
                                                                                                "TransactionId",
                                                                                                "RequestMethod",
                                                                                                "AbsoluteUri",
                                                                                                "EntryTime",
                                                                                                "EntryType",
                                                                                                "Method",
                                                                                                "RequestUri",
                                                                                                "ClientId",
                                                                                                "ClientName",
                                                                                                "LayerName",
                                                                                                "CallerIp",
                                                                                                "RegionName",
                                                                                                "ServiceInstanceIp",
                                                                                                "EventType"
                                                                                            };

        private static IList<string> _falsePositiveKeywordsNotToScrubMessage;
        private static IList<string> _propertiesToPreserveWhenScrubbing;

        // Finds the last non-word character before a keyword match, so that the whole property name
        // in front of the keyword is taken, e.g.: ClientPassword for the keyword password.
        private static readonly Regex BackTrackRegex = new Regex(
            "[^\\w_-]",
            RegexOptions.Compiled | RegexOptions.RightToLeft);

        public Scrubber(IServiceLogConfiguration serviceLogConfiguration)
        {
            if (serviceLogConfiguration == null)
            {
                throw new ArgumentException("serviceLogConfiguration");
            }

            // Only the first constructed instance builds the static lists and patterns; later
            // configurations are ignored. _keywordRegexs is assigned last and acts as the flag, so
            // a throw before it leaves the next instance to retry.
            if (_keywordRegexs != null)
            {
                return;
            }

            var keywords = DefaultKeywordsToScrubMessage;

            if (serviceLogConfiguration.KeywordsToScrubMessage != null)
            {
                // Defaults plus configured keywords, with blanks dropped and duplicates removed
                // ignoring case. Without configuration the defaults are used as they are.
                keywords = DefaultKeywordsToScrubMessage.Concat(serviceLogConfiguration.KeywordsToScrubMessage)
                    .Where(key => !string.IsNullOrWhiteSpace(key)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }

            _falsePositiveKeywordsNotToScrubMessage = DefaultFalsePositiveKeywordsNotToScrubMessage;
            if (serviceLogConfiguration.FalsePositiveKeywordsNotToScrubMessage != null)
            {
                // A configured false positive equal to a keyword, e.g. "token", is removed, so a
                // keyword itself cannot be exempted. Without configuration the defaults are used
                // unfiltered.
                _falsePositiveKeywordsNotToScrubMessage =
                    _falsePositiveKeywordsNotToScrubMessage.Concat(serviceLogConfiguration.FalsePositiveKeywordsNotToScrubMessage)
                        .Except(keywords, StringComparer.OrdinalIgnoreCase)
                        .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }

            _propertiesToPreserveWhenScrubbing = DefaultPropertiesToPreserveWhenScrubbing;
            if (serviceLogConfiguration.PropertiesToPreserveWhenScrubbing != null)
            {
                _propertiesToPreserveWhenScrubbing =
                    _propertiesToPreserveWhenScrubbing.Concat(serviceLogConfiguration.PropertiesToPreserveWhenScrubbing)
                        .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }

            // One pattern per keyword, inserted unescaped. No boundary is required before the
            // keyword, so "monkey=1" matches through "key". The name may continue with word
            // characters, then optional spaces or quotes before the separator. E.g. for password,
            // "ClientPassword = x" captures "Password".
            _keywordRegexs = keywords.Select(
                keyword =>
                new Regex(
                    @"(?<property>" + keyword + @"\w*)[\s|'|""]*[=|:]",
                    RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.Compiled)).ToArray();
        }

        public static string ScrubSecrets(string content)
        {
            try
            {
                // null stays null; content with no non-empty line gives an empty string.
                if (content == null)
                {
                    return null;
                }

                // Splits on both CR and LF and drops empty pieces, so "a\r\n\r\nb" becomes two
                // lines, rejoined with Environment.NewLine and no trailing newline.
                var lines = content.Split(new[] { '\r', '\n' }).Where(s => !string.IsNullOrEmpty(s)).ToArray();

                if (!lines.Any())
                {
                    return string.Empty;
                }

                var builder = new StringBuilder(lines.Length);

                // Each line is scrubbed on its own, so a match replaces only its line.
                for (var i = 0; i < lines.Length; i++)
                {
                    builder.Append(ScrubSecretsInLine(lines[i]));
                    if (i < lines.Length - 1)
                    {
                        builder.AppendLine(string.Empty);
                    }
                }

                return builder.ToString();
            }
            catch (Exception ex)
            {
                // Scrubbing never throws to the caller; on failure the whole content is replaced
                // by an error line.
                return string.Join(" ", "EntryType=Error", "Message=Error while scrubbing message: " + ex.Message);
            }
        }

        private static string ScrubSecretsInLine(string line)
        {
            try
            {
                // Keywords are tried in list order, and the first match that is not exempt decides
                // the line.
                foreach (var keywordRegex in _keywordRegexs)
                {
                    var matchParameter = keywordRegex.Match(line);

                    var index = 0;

                    while (matchParameter.Success)
                    {
                        // The text between the previous match end and this match is searched
                        // backwards for the start of the name. E.g. in "id=5
                        // X-Client-Password=abc" the name becomes "X-Client-Password". If no
                        // separator is found, the whole segment is taken.
                        var value = line.Substring(index, matchParameter.Index - index);
                        var match = BackTrackRegex.Match(value);
                        var property = value.Substring(match.Index + match.Length)
                                       + matchParameter.Groups["property"].Value;
                        // Advancing index keeps the next search from reaching back past an
                        // exempted match: in "ObrotroConsistencyToken=a token=b" the second name
                        // is just "token".
                        index = matchParameter.Index + matchParameter.Length;

                        // check to see false positives.
                        if (_falsePositiveKeywordsNotToScrubMessage.Any(
                                keyEx => keyEx.Equals(property, StringComparison.OrdinalIgnoreCase)))
                        {
                            matchParameter = matchParameter.NextMatch();
                        }
                        else
                        {
                            // The line is replaced by its preserved Key=Value pairs, split on
                            // spaces and at the first '=', followed by the pattern, the name cut
                            // to its last 25 characters, and a fixed message. Other content is
                            // dropped.
                            var tokens =
                                line.Split(new[] { ' ' }).Select(s => s.Split(new[] { '=' }, 2)).Where(a => a.Length == 2)
                                    .Select(a => new { Key = a[0], Value = a[1] })
                                    .Where(x => _propertiesToPreserveWhenScrubbing.Contains(x.Key, StringComparer.OrdinalIgnoreCase))
                                    .Select(x => x.Key + "=" + x.Value).Concat(
                                        new[]
                                        {
                                            string.Format(
                                                "ScrubPattern={0} PropertyName={1}",
                                                keywordRegex,
                                                property.Length > 25
                                                    ? property.Substring(property.Length - 25)
                                                    : property),
                                            "Message=Original message was scrubbed because it could contain sensitive data."
                                        });

                            return string.Join(" ", tokens);
                        }
                    }
                }

                return line;
            }
            catch (Exception ex)
            {
                // A failure replaces only this line with an error line.
                return string.Join(" ", "EntryType=Error", "Message=Error while scrubbing message: " + ex.Message);
            }
        }
    }
}
