/*
 * Builds two read-only, case-insensitive string dictionaries describing an assembly, all in the
 * constructor, so later reads never touch reflection again. BuildProperties collects
 * AssemblyMetadataAttribute entries whose keys carry the build prefix. VersionProperties holds a
 * fixed set of fifteen keys taken from the assembly name and standard assembly attributes.
 * GetAttributeProperty turns an absent attribute into an empty string, so every one of those keys
 * is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Versioning;

namespace Obrotro
{
    /// <summary>
    /// Provides an interface for obtaining assembly information.
    /// </summary>
    public sealed class AssemblyInformation
    {
        /// <summary>
        /// Build metadata keys must start with this prefix, matched ignoring case. It is stripped
        /// to form the key, so "Obrotro.BuildInformation.Commit" is stored as "Commit".
        /// </summary>
        private const string BuildInformationAttributePrefix = "Obrotro.BuildInformation.";

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInformation" /> class.
        /// </summary>
        /// <param name="assembly">
        /// An <see cref="System.Reflection.Assembly" /> instance.
        /// </param>
        public AssemblyInformation(Assembly assembly)
        {
            // The one AssemblyName supplies the name, version, culture and public key token
            // entries below; a null assembly fails here with a NullReferenceException.
            var assemblyName = assembly.GetName();

            // Stripping by prefix length works whatever the key's casing, so
            // "obrotro.buildinformation.Commit" also becomes "Commit". A key equal to the prefix
            // alone yields an empty key. Two keys differing only in case after stripping make
            // ToDictionary throw ArgumentException. Null metadata values are stored as empty
            // strings.
            BuildProperties = assembly
                .GetCustomAttributes<AssemblyMetadataAttribute>()
                .Where(x => x.Key.StartsWith(BuildInformationAttributePrefix, StringComparison.OrdinalIgnoreCase))
                .Select(a => new KeyValuePair<string, string>(a.Key, a.Value ?? string.Empty))
                .ToDictionary(
                    k => k.Key.Substring(BuildInformationAttributePrefix.Length),
                    v => v.Value,
                    StringComparer.OrdinalIgnoreCase)
                .AsReadOnly();

            // A null token becomes an empty string. Otherwise the bytes become uppercase hex with
            // the dashes removed, so bytes 0xB7, 0x7A give "B77A"; an empty array also yields an
            // empty string.
            var publicKeyToken = assemblyName.GetPublicKeyToken();
            // An empty or null culture name is reported as "neutral".
            VersionProperties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "AssemblyName", assemblyName.Name },
                    { "AssemblyVersion", assemblyName.Version?.ToString() ?? string.Empty },
                    { "AssemblyCulture", (!string.IsNullOrEmpty(assemblyName.CultureName)
                        ? assemblyName.CultureName
                        : "neutral") ?? "neutral" },
                    { "AssemblyPublicKeyToken", (publicKeyToken != null
                        ? BitConverter.ToString(publicKeyToken).Replace("-", string.Empty)
                        : string.Empty) ?? string.Empty },
                    { "AssemblyCompany", GetAttributeProperty<AssemblyCompanyAttribute>(
                        assembly,
                        a => a.Company) },
                    { "AssemblyProduct", GetAttributeProperty<AssemblyProductAttribute>(
                        assembly,
                        a => a.Product) },
                    { "AssemblyCopyright", GetAttributeProperty<AssemblyCopyrightAttribute>(
                        assembly,
                        a => a.Copyright) },
                    { "AssemblyConfiguration", GetAttributeProperty<AssemblyConfigurationAttribute>(
                        assembly,
                        a => a.Configuration) },
                    { "AssemblyTitle", GetAttributeProperty<AssemblyTitleAttribute>(
                        assembly,
                        a => a.Title) },
                    { "AssemblyFileVersion", GetAttributeProperty<AssemblyFileVersionAttribute>(
                        assembly,
                        a => a.Version) },
                    { "AssemblyInformationalVersion", GetAttributeProperty<AssemblyInformationalVersionAttribute>(
                        assembly,
                        a => a.InformationalVersion) },
                    { "NeutralResourcesLanguageCultureName", GetAttributeProperty<NeutralResourcesLanguageAttribute>(
                        assembly,
                        a => a.CultureName) },
                    { "NeutralResourcesLanguageLocation", GetAttributeProperty<NeutralResourcesLanguageAttribute>(
                        assembly,
                        a => a.Location.ToString()) },
                    { "TargetFrameworkName", GetAttributeProperty<TargetFrameworkAttribute>(
                        assembly,
                        a => a.FrameworkName) },
                    { "TargetFrameworkDisplayName", GetAttributeProperty<TargetFrameworkAttribute>(
                        assembly,
                        a => a.FrameworkDisplayName) }
                }
                .AsReadOnly();
        }

        /// <summary>
        /// Gets a collection of build property name\value pairs.
        /// </summary>
        public IReadOnlyDictionary<string, string> BuildProperties { get; }

        /// <summary>
        /// Gets a collection of assembly property name\value pairs.
        /// </summary>
        public IReadOnlyDictionary<string, string> VersionProperties { get; }

        /// <summary>
        /// Reads one property from a single assembly-level attribute through the selector func,
        /// defaulting to an empty string when the attribute is absent.
        /// </summary>
        private static string GetAttributeProperty<TAttribute>(
            Assembly assembly,
            Func<TAttribute, string> func)
            where TAttribute : Attribute
        {
            // GetCustomAttribute throws AmbiguousMatchException if the assembly carries more than
            // one attribute of this type.
            var attribute = assembly.GetCustomAttribute<TAttribute>();

            // The selector runs only on a found attribute, but its own result may still be null.
            return attribute == null ? string.Empty : func(attribute);
        }
    }
}
