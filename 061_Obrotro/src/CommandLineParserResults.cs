using System.Collections.Generic;

namespace Obrotro
{
    /// <summary>
    /// Represents the results of a command line parsing operation.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the command line object being populated from the command line.
    /// </typeparam>
    public sealed class CommandLineParserResults<T>
    {
        /// <summary>
        /// The constructor and setters are internal, so only this assembly creates and fills
        /// results. The sequences hold whatever that code assigns and stay null if never set.
        /// </summary>
        internal CommandLineParserResults()
            : base()
        {
        }

        /// <summary>
        /// Gets the command line object.
        /// </summary>
        public T CommandLine { get; internal set; }

        /// <summary>
        /// Gets those parameters that matched a property name on the command line object.
        /// </summary>
        public IEnumerable<string> MatchedParameters { get; internal set; }

        /// <summary>
        /// Gets those parameters that did not match a property name on the command line
        /// object.
        /// </summary>
        public IEnumerable<string> UnmatchedParameters { get; internal set; }

        /// <summary>
        /// Gets those parameters that did not match the name/value pair format.
        /// </summary>
        public IEnumerable<string> InvalidParameters { get; internal set; }
    }
}
