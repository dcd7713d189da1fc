namespace Obrotro.CloudServices.SetupTools.CustomActions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Representation of the command line. This class will validate that all required parameters are set.
    /// </summary>
    public sealed class CommandLine
    {
        /// <summary>
        /// An array of required arguments.
        /// </summary>
        private static readonly string[] RequiredParameters = new[] { "Action", "LogPath" };

        /// <summary>
        /// Only the first '=' splits an argument, so values may themselves contain '='.
        /// </summary>
        private static readonly char[] CommandLineArgSeparator = new[] { '=' };

        /// <summary>
        /// Initializes a new instance of <see cref="CommandLine" />.
        /// </summary>
        public CommandLine()
        {
        }

        /// <summary>
        /// Contains all of the parameters that were sent by the command line.
        /// </summary>
        public IDictionary<string, string> Parameters { get; private set; }

        /// <summary>
        /// Contains a list of the missing required parameters.
        /// </summary>
        public IList<string> MissingParameters { get; private set; }

        /// <summary>
        /// Gets a boolean indicating whether all required parameters were passed in at the least.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Factory method for creating a <see cref="CommandLine" /> instance.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <returns>A <see cref="CommandLine" /> instance.</returns>

        public static CommandLine Parse(IEnumerable<string> args)
        {
            // Empty entries are removed, so "Key=" yields just the key with an empty value, and
            // "=x" yields "x" as the key.
            var parameters = args
                .Select(arg => new
                {
                    arg,
                    argParts = arg.Split(CommandLineArgSeparator, 2, StringSplitOptions.RemoveEmptyEntries)
                }).Select(c => new
                {
                    Key = c.argParts[0],
                    Value = c.argParts.Length == 2 ? c.argParts[1] : string.Empty
                });

            // Keys compare case-insensitively; a repeated key, in any casing, makes ToDictionary
            // throw ArgumentException.
            var parameterMap = new ReadOnlyDictionary<string, string>(
                parameters.ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase));

            // A required parameter given with an empty value counts as missing.
            var missingParameters = RequiredParameters.Where(x => !parameterMap.ContainsKey(x) || string.IsNullOrEmpty(parameterMap[x])).ToList().AsReadOnly();

            return new CommandLine
            {
                Parameters = parameterMap,
                MissingParameters = missingParameters,

                IsValid = missingParameters.Count == 0
            };
        }
    }
}
