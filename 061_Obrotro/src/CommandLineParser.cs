using System;
using System.Collections.Generic;
using Obrotro.Diagnostics;

namespace Obrotro
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CommandLineParameterAttribute : Attribute
    {
        public CommandLineParameterAttribute()
        {
            // Names are required unless a property's attribute sets IsNameRequired to false.
            IsNameRequired = true;
        }

        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool IsNameRequired { get; set; }
    }

    public sealed class CommandLineParserResults
    {
        /// <summary>
        /// Internal constructor and setters mean only this assembly creates and fills parse
        /// results; callers only read them.
        /// </summary>
        internal CommandLineParserResults()
        {
        }

        public IEnumerable<string> MatchedParameters
        {
            get;
            internal set;
        }

        public IEnumerable<string> UnmatchedParameters
        {
            get;
            internal set;
        }

        public IEnumerable<string> InvalidParameters
        {
            get;
            internal set;
        }
    }
}
