using System.Collections;
using System.Collections.Generic;

namespace Obrotro
{
    /// <summary>
    /// Provides an implementation of <see cref="System.Collections.IComparer" /> that
    /// compares strings logically ('1abc' precedes 'abc1').
    /// </summary>
    public sealed class LogicalStringComparer : IComparer, IComparer<string>, IEqualityComparer, IEqualityComparer<string>
    {
        /// <summary>
        /// The constructor is private; use Instance.
        /// </summary>
        private LogicalStringComparer()
        {
        }

        /// <summary>
        /// Gets the singleton instance of this comparer.
        /// </summary>
        public static LogicalStringComparer Instance { get; } = new LogicalStringComparer();

        public int Compare(object x, object y)
        {
            // A non-string argument throws InvalidCastException. Null passes through to the native
            // comparison.
            return StrCmpLogicalW((string)x, (string)y);
        }

        public int Compare(string x, string y)
        {
            return StrCmpLogicalW(x, y);
        }

        public bool Equals(object x, object y)
        {
            return StrCmpLogicalW((string)x, (string)y) == 0;
        }

        public int GetHashCode(object obj)
        {
            // Null is rejected here, although Compare and Equals accept null.
            if (obj == null)
            {
                throw new System.ArgumentNullException(nameof(obj));
            }

            // Logical equality ignores case and numeric formatting, so only a constant hash agrees with Equals.
            return 0;
        }

        public bool Equals(string x, string y)
        {
            return StrCmpLogicalW(x, y) == 0;
        }

        public int GetHashCode(string obj)
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException(nameof(obj));
            }

            // Logical equality ignores case and numeric formatting, so only a constant hash agrees with Equals.
            return 0;
        }

        /// <summary>
        /// Every comparison uses the Windows shell logical order, which ignores case and compares
        /// digit runs as numbers, so "file2" sorts before "file10".
        /// </summary>
        private static int StrCmpLogicalW(string x, string y) => NativeMethods.StrCmpLogicalW(x, y);
    }
}
