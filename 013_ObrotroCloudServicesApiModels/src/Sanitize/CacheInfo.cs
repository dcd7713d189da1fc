/*
 * Holds three lists of reflected properties, each starting empty, and reports whether any of them
 * has entries.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class CacheInfo
    {
        public IList<PropertyInfo> PropertiesToSanitize { get; set; } = new List<PropertyInfo>();

        public IList<PropertyInfo> CollectionProperties { get; set; } = new List<PropertyInfo>();

        public IList<PropertyInfo> ObjectProperties { get; set; } = new List<PropertyInfo>();

        /// <summary>
        /// False for a fresh instance until a property is added to some list.
        /// </summary>
        public bool ContainsSanitizeAttributes => PropertiesToSanitize.Count > 0 || CollectionProperties.Count > 0 || ObjectProperties.Count > 0;
    }
}
