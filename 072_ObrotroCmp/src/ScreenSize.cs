using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Represents the physical size of the screen.
    /// </summary>
    public class ScreenSize
    {
        /// <summary>
        /// Device sizes arrive in thousandths of an inch, so 1000 milli-inches equal 1 inch.
        /// </summary>
        private const double MilliInchConversion = 1000;
        private uint milliInchWidth;
        private uint milliInchHeight;
        private double inchWidth;
        private double inchHeight;
        private double inchesDiagonal;

        /// <summary>
        /// Each int is reinterpreted as a uint by the cast before the uint constructor runs.
        /// </summary>
        internal ScreenSize(int widthMilliInches, int heightMilliInches)
            : this((uint)widthMilliInches, (uint)heightMilliInches)
        {
        }

        internal ScreenSize(uint widthMilliInches, uint heightMilliInches)
        {
            this.milliInchWidth = widthMilliInches;
            this.milliInchHeight = heightMilliInches;
            // All the inch values are computed once here, because the fields never change
            // afterward. For example, 3000 by 4000 milli-inches gives 3 by 4 inches and a diagonal
            // of 5 inches.
            this.inchWidth = (double)widthMilliInches / MilliInchConversion;
            this.inchHeight = (double)heightMilliInches / MilliInchConversion;
            this.inchesDiagonal = Math.Sqrt((this.inchWidth * this.inchWidth) + (this.inchHeight * this.inchHeight));
        }

        // Public Interface

        /// <summary>
        ///   Physical diagonal size measured in inches.
        /// </summary>
        public double DiagonalInches { get { return this.inchesDiagonal; } }

        /// <summary>
        ///   Gets the phyiscal screen height in inches.
        /// </summary>
        public double HeightInches { get { return this.inchHeight; } }

        /// <summary>
        ///   Gets the physical screen width in inches.
        /// </summary>
        public double WidthInches { get { return this.inchWidth; } }

        // internal properties for internal use and unit testing.

        /// <summary>
        ///   Physical screen height in milli inches.
        /// </summary>
        internal uint HeightMilliInches { get { return this.milliInchHeight; } }

        /// <summary>
        ///   Physical screen width in milli inches.
        /// </summary>
        internal uint WidthMilliInches { get { return this.milliInchWidth; } }

        /// <summary>
        /// Equality override
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            ScreenSize ss2 = obj as ScreenSize;
            if ((Object)ss2 == null)
            {
                return false;
            }

            // Equality compares only the milli-inch fields. The derived inch values follow from
            // them, so comparing those would add nothing.
            return (this.milliInchWidth == ss2.milliInchWidth) &&
                   (this.milliInchHeight == ss2.milliInchHeight);
        }

        /// <summary>
        /// Typed equality
        /// </summary>
        public bool Equals(ScreenSize obj)
        {
            // If parameter is null return false.
            if ((object)obj == null)
            {
                return false;
            }

            return (milliInchWidth == obj.milliInchWidth) &&
                   (milliInchHeight == obj.milliInchHeight);
        }

        /// <summary>
        /// getHashCode override to silence warnings (may not be used, so acceptable to not be optimized)
        /// </summary>
        public override int GetHashCode()
        {
            // Equal sizes always produce equal hashes. A width and height that are swapped also
            // collide, for example 3000x4000 and 4000x3000.
            return (int)(this.milliInchWidth ^ this.milliInchHeight);
        }

        public static bool operator ==(ScreenSize lhs, ScreenSize rhs)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)lhs == null) || ((object)rhs == null))
            {
                return false;
            }

            return (lhs.milliInchWidth == rhs.milliInchWidth) &&
                   (lhs.milliInchHeight == rhs.milliInchHeight);
        }

        public static bool operator !=(ScreenSize lhs, ScreenSize rhs)
        {
            return !(lhs == rhs);
        }
    }
}
