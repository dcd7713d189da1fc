using System.Collections.Generic;
using System.Linq;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Extra properties which are part of the structured logs
    /// </summary>
    public sealed class LogEntryProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogEntryProperty"/> class.
        /// This isn't public because the the API doesn't allow changing a log after it's been created.
        /// Use LogEntry.Safe and LogExtensions.AddProperties instead.
        /// </summary>
        private LogEntryProperty(ISafeLog name, ISafeLog value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Shared instance returned for a null value. Its name and value are both empty, so it is
        /// written as "=".
        /// </summary>
        public static LogEntryProperty Empty = new LogEntryProperty(new SafeLog(), new SafeLog());

        /// <summary>
        ///     Creates a new instance with given name and value.
        /// </summary>
        public static LogEntryProperty Create(ISafeLog name, ISafeLog model)
        {
            // A null model returns Empty and drops the given name.
            if (model == null)
            {
                return Empty;
            }
            
            var value = model;
            return new LogEntryProperty(name, value);
        }

        /// <summary>
        ///     Creates a new instance with null name and given value.
        /// </summary>
        public static LogEntryProperty Create(ISafeLog model)
        {
            if (model == null)
            {
                return Empty;
            }

            // A property with a null name is written as its value alone.
            return Create(null, model);
        }

        /// <summary>
        ///     Creates one property for each given name and value pair.
        /// </summary>
        public static IEnumerable<LogEntryProperty> Create(params KeyValuePair<ISafeLog, ISafeLog>[] properties)
        {
            // null gives an empty list. Otherwise the result is lazy and builds new properties on
            // each enumeration.
            return properties?.Select(property => Create(property.Key, property.Value)) ?? new List<LogEntryProperty>();
        }

        /// <summary>
        ///     Creates one property for each given name and value pair.
        /// </summary>
        public static IEnumerable<LogEntryProperty> Create(IEnumerable<KeyValuePair<ISafeLog, ISafeLog>> properties)
        {
            return properties?.Select(property => Create(property.Key, property.Value)) ?? new List<LogEntryProperty>();
        }
        
        public ISafeLog Name { get; set; }
        public ISafeLog Value { get; set; }
    }
}
