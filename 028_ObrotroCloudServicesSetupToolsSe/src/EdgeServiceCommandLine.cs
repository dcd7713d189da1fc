namespace Obrotro.CloudServices.SetupTools.Setup
{
    using Obrotro;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Defines the type of setup request as parsed from the command line.
    /// </summary>
    public sealed class EdgeServiceCommandLine
    {
        private readonly Engine m_Engine;
        /// <summary>
        /// Initializes a new instance of the <see cref="EdgeServiceCommandLine"/> class.
        /// </summary>
        public EdgeServiceCommandLine(Engine engine)
        {
            m_Engine = engine;
            // Starts out empty, so readers see a non-null dictionary before Setup runs.
            CommandLineParameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the parsed command line parameters.
        /// </summary>
        public IDictionary<string, string> CommandLineParameters
        {
            get; private set;
        }

        /// <summary>
        /// Initializes the setup package
        /// </summary>
        /// <param name="commandLineParameters">Command line parameters passed to the setup.</param>
        /// <param name="quietMode">Specifies if user input is required.</param>
        /// <param name="install">Specifies if this is an install/uninstall.</param>

        public void Setup(IEnumerable<string> commandLineParameters, bool quietMode, bool install)
        {
            // The previous parameters are replaced wholesale, not merged. On uninstall the result
            // is always an empty dictionary.
            this.CommandLineParameters = ParseCommandLineArguments(commandLineParameters, quietMode, install);
        }

        /// <summary>
        /// Parse the command line and determin which tasks to submit when BA.OnStartup is called.
        /// </summary>
        /// <returns>Returns an IDictionary of parsed command line parameters </returns>
        private IDictionary<string, string> ParseCommandLineArguments(IEnumerable<string> commandLineParameters, bool quietMode, bool install)
        {
            SetupCommandLine parsedOptions = new SetupCommandLine();
            // Parsing runs for both install and uninstall. Its results are used only on the
            // install path.
            CommandLineParserResults results = CommandLineParser.Parse(parsedOptions, commandLineParameters);

            // Each argument is split on the first '=' only, so a value may itself hold '='. An
            // argument with no '=' is skipped.
            foreach (var commandParameter in commandLineParameters.Select(singleParameter => singleParameter.Split(new[] { '=' }, 2)).Where(parts => parts.Length == 2))
            {
                // A key that appears more than once overwrites the earlier value, so the last
                // occurrence wins. This runs before the install check, so the variables are set on
                // uninstall too.
                m_Engine.StringVariables[commandParameter[0]] = commandParameter[1];
            }

            if (!install)
            {
                return new Dictionary<string, string>();
            }
            else
            {
                return ParseInstallCommandLineArguments(parsedOptions, results, quietMode);
            }
        }

        /// <summary>
        /// Parses install commandline arguments.
        /// </summary>
        /// <returns>Returns an IDictionary of parsed install command line parameters.</returns>
        private IDictionary<string, string> ParseInstallCommandLineArguments(
            SetupCommandLine commandLineArguments,
            CommandLineParserResults commandLineParserResults,
            bool quietMode)
        {
            // The arguments are accepted but not read, so install also yields an empty dictionary.
            return new Dictionary<string, string>();
        }

        private sealed class SetupCommandLine
        {
        }
    }
}
