using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obrotro.CloudServices.Security
{
    /// <summary>
    /// Finds secrets in names and log lines by the keywords they contain (password, key, token, ...). A log line that
    /// assigns a value to a secret-like name ("ClientSecret=abc", "password: x") is replaced by its non-secret context
    /// fields and a note that it was scrubbed.
    /// </summary>
    public static class Scrubber
    {
        private static readonly string[] Keywords = { "pass", "pwd", "authorization", "secret", "key", "token", "hash", "x509" };

        private static readonly string[] FalsePositives = { "ObrotroConsistencyToken" };

        /// <summary>
        /// Context fields of the service log line that are kept when the line is scrubbed.
        /// </summary>
        private static readonly string[] PropertiesToPreserve =
        {
            "LoggingType", "DeploymentId", "RoleId", "ServiceName", "TransactionId", "Version",
            "CustomerId", "RequestMethod", "AbsoluteUri", "EventId", "SourceCode"
        };

        /// <summary>
        /// A secret-like name (the keyword and the word characters around it) followed by "=" or ":"; the service log
        /// line writes a "=" inside its message as "\=".
        /// </summary>
        private static readonly Regex AssignmentRegex = new Regex(
            @"(?<property>[\w-]*(" + string.Join("|", Keywords) + @")[\w-]*)[\s'""\\]*[=:]",
            RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// True when the text contains a secret keyword and is not a known false positive.
        /// </summary>
        public static bool IsSecret(string text)
        {
            if (string.IsNullOrEmpty(text) || FalsePositives.Any(f => f.Equals(text, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            return Keywords.Any(keyword => text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Scrubs each line of the message on its own; lines without a secret assignment are returned as they are.
        /// </summary>
        public static string ScrubSecrets(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }

            var lines = message.Split('\n');
            return string.Join("\n", lines.Select(ScrubLine));
        }

        private static string ScrubLine(string line)
        {
            var property = AssignmentRegex.Matches(line).Cast<Match>()
                .Select(m => m.Groups["property"].Value)
                .FirstOrDefault(p => !FalsePositives.Any(f => f.Equals(p, StringComparison.OrdinalIgnoreCase)));
            if (property == null)
            {
                return line;
            }

            var kept = line.Split(' ')
                .Select(token => token.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && PropertiesToPreserve.Contains(pair[0], StringComparer.OrdinalIgnoreCase) && !AssignmentRegex.IsMatch(pair[1]))
                .Select(pair => pair[0] + "=" + pair[1]);

            return string.Join(" ", kept.Concat(new List<string>
            {
                "PropertyName=" + (property.Length > 25 ? property.Substring(property.Length - 25) : property),
                "Message=Original message was scrubbed because it could contain sensitive data."
            }));
        }
    }
}
