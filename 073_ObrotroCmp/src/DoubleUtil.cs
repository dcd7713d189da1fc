using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Comparisons of layout values that treat two doubles as equal when they differ by no more than rounding error:
    /// the tolerance is the machine epsilon scaled by the size of the values (plus a floor of 10 for values near 0).
    /// </summary>
    internal static class DoubleUtil
    {
        private const double Epsilon = 2.2204460492503131e-016;

        public static bool AreClose(double value1, double value2)
        {
            // Also covers equal infinities.
            if (value1 == value2)
            {
                return true;
            }

            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return (-tolerance < delta) && (tolerance > delta);
        }

        public static bool LessThan(double value1, double value2)
        {
            return (value1 < value2) && !AreClose(value1, value2);
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return (value1 > value2) && !AreClose(value1, value2);
        }
    }
}
