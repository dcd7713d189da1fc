using System;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Version extension methods.
    /// </summary>
    public static class VersionExtensions
    {
        /// <summary>
        /// Creates a new version by removing fields from the end of the specified version.
        /// </summary>
        /// <param name="version">
        /// <see cref="System.Version"/> to be used as the base for the new version. This is not modified.
        /// </param>
        /// <param name="fieldCount">Number of fields to include in the new version.</param>
        /// <returns>
        /// An instance of <see cref="System.Version"/> derived from the specified version.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="fieldCount"/> is less than 2 or greater than 4.
        /// </para>
        /// </exception>
        /// <example>
        /// The following C# code fragment...
        /// <code>
        /// var v = new Version("1.2.3.4");
        /// 
        /// Console.WriteLine("Version: {0} (of {1} in base version {2}).",
        ///                   v.Trim(2), 2, v);
        /// Console.WriteLine("Version: {0} (of {1} in base version {2}).",
        ///                   v.Trim(3), 3, v);
        /// Console.WriteLine("Version: {0} (of {1} in base version {2}).",
        ///                   v.Trim(4), 4, v);
        /// </code>
        /// ...generates the following output.
        /// <code>
        /// Version: 1.2 (of 2 in base version 1.2.3.4).
        /// Version: 1.2.3 (of 3 in base version 1.2.3.4).
        /// Version: 1.2.3.4 (of 4 in base version 1.2.3.4).
        /// </code>
        /// </example>
        /// <seealso cref="System.Version"/>
        public static Version Trim(this Version version, int fieldCount)
        {
            // The range is checked before version is used, so a bad fieldCount throws even when
            // version is null.
            if (fieldCount < 2 || fieldCount > 4) throw new ArgumentOutOfRangeException("fieldCount");

            // minFields is the number of fields the version actually defines, because Build and
            // Revision are -1 when unset. For example, "1.2.3" gives 3.
            var minFields = version.Revision != -1 ? 4 : (version.Build != -1 ? 3 : 2);
            switch (Math.Min(minFields, fieldCount))
            {
                case 2: return new Version(version.Major, version.Minor);
                case 3: return new Version(version.Major, version.Minor, version.Build);
            }
            // This is reached only when both counts are 4, and then the same instance is returned
            // rather than a copy.
            return version;
        }
    }
}
