using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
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

    /// <summary>
    /// Fills an object's <see cref="CommandLineParameterAttribute" /> properties from
    /// "Name=Value" command line arguments.
    /// </summary>
    public static class CommandLineParser
    {
        /// <summary>
        /// Parses the arguments into the properties of the command line object.
        /// </summary>
        /// <param name="commandLine">
        /// The object whose properties carry <see cref="CommandLineParameterAttribute" />; a
        /// property's setter may be private.
        /// </param>
        /// <param name="arguments">
        /// The arguments, each "Name=Value" with the property's Name or ShortName (ignoring
        /// case), or a bare value for a property whose attribute does not require a name.
        /// </param>
        public static CommandLineParserResults Parse(object commandLine, IEnumerable<string> arguments)
        {
            var matched = new List<string>();
            var unmatched = new List<string>();
            var invalid = new List<string>();
            Fill(commandLine, arguments, matched, unmatched, invalid);

            return new CommandLineParserResults
            {
                MatchedParameters = matched,
                UnmatchedParameters = unmatched,
                InvalidParameters = invalid
            };
        }

        private static void Fill(object commandLine, IEnumerable<string> arguments, List<string> matched, List<string> unmatched, List<string> invalid)
        {
            if (commandLine == null)
            {
                throw new ArgumentNullException(nameof(commandLine));
            }
            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            var parameters = commandLine.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<CommandLineParameterAttribute>() })
                .Where(p => p.Attribute != null && p.Property.CanWrite)
                .ToList();
            // Bare values go, in declaration order, to the properties that need no name, each
            // taking one value.
            var unnamed = new Queue<PropertyInfo>(parameters.Where(p => !p.Attribute.IsNameRequired).Select(p => p.Property));

            using (new ScopeTracer("CommandLineParser.Parse"))
            {
                foreach (var argument in arguments)
                {
                    if (string.IsNullOrWhiteSpace(argument))
                    {
                        invalid.Add(argument);
                        continue;
                    }

                    // Split at the first '=' only, so a value may itself hold '=' (e.g. a URL
                    // query).
                    var separator = argument.IndexOf('=');
                    PropertyInfo property;
                    string value;
                    if (separator <= 0)
                    {
                        if (separator == 0 || unnamed.Count == 0)
                        {
                            invalid.Add(argument);
                            continue;
                        }
                        property = unnamed.Dequeue();
                        value = argument;
                    }
                    else
                    {
                        var name = argument.Substring(0, separator).Trim();
                        value = argument.Substring(separator + 1);
                        property = parameters
                            .Where(p => string.Equals(p.Attribute.Name ?? p.Property.Name, name, StringComparison.OrdinalIgnoreCase)
                                        || string.Equals(p.Attribute.ShortName, name, StringComparison.OrdinalIgnoreCase))
                            .Select(p => p.Property)
                            .FirstOrDefault();
                        if (property == null)
                        {
                            unmatched.Add(argument);
                            continue;
                        }
                    }

                    // A value the property's type cannot take (e.g. "Staging=maybe" for a bool?)
                    // leaves the property as it was.
                    object converted;
                    try
                    {
                        converted = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(null, CultureInfo.InvariantCulture, value);
                    }
                    catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e.InnerException is FormatException)
                    {
                        invalid.Add(argument);
                        continue;
                    }

                    property.SetValue(commandLine, converted, null);
                    matched.Add(argument);
                }
            }
        }
    }
}
