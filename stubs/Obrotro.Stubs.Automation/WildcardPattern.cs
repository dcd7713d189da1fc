// Stand-in for System.Management.Automation.WildcardPattern and WildcardOptions of Windows PowerShell, which
// Mono does not have, for the net48 build of CommandsService (IsWildcard, FilterStrings). PowerShell's
// wildcards: * (any run of characters), ? (one character), [abc] and [a-z] (one of a set), with ` escaping
// the next character; a pattern matches the whole string.
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    [Flags]
    public enum WildcardOptions
    {
        None = 0,
        Compiled = 1,
        IgnoreCase = 2,
        CultureInvariant = 4,
    }

    public sealed class WildcardPattern
    {
        private readonly Regex regex;

        public WildcardPattern(string pattern, WildcardOptions options)
        {
            if (pattern == null)
                throw new ArgumentNullException("pattern");
            RegexOptions regexOptions = RegexOptions.Singleline;
            if ((options & WildcardOptions.IgnoreCase) != 0)
                regexOptions |= RegexOptions.IgnoreCase;
            if ((options & WildcardOptions.CultureInvariant) != 0)
                regexOptions |= RegexOptions.CultureInvariant;
            this.regex = new Regex(ToRegex(pattern), regexOptions);
        }

        public bool IsMatch(string input)
        {
            return input != null && this.regex.IsMatch(input);
        }

        /// <summary>True when the pattern holds a *, ?, [ or ] that no backtick escapes.</summary>
        public static bool ContainsWildcardCharacters(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`')
                    i++;
                else if (c == '*' || c == '?' || c == '[' || c == ']')
                    return true;
            }
            return false;
        }

        private static string ToRegex(string pattern)
        {
            StringBuilder sb = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`' && i + 1 < pattern.Length)
                {
                    sb.Append(Regex.Escape(pattern[++i].ToString()));
                }
                else if (c == '*')
                {
                    sb.Append(".*");
                }
                else if (c == '?')
                {
                    sb.Append('.');
                }
                else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
                {
                    int end = pattern.IndexOf(']', i + 1);
                    sb.Append('[');
                    for (int j = i + 1; j < end; j++)
                    {
                        char s = pattern[j];
                        // A '-' between two characters is a range; anything else stands for itself.
                        sb.Append(s == '-' && j > i + 1 && j < end - 1 ? "-" : (s == '\\' || s == '^' || s == '[' || s == '-' ? "\\" + s : s.ToString()));
                    }
                    sb.Append(']');
                    i = end;
                }
                else
                {
                    sb.Append(Regex.Escape(c.ToString()));
                }
            }
            return sb.Append('$').ToString();
        }
    }
}
