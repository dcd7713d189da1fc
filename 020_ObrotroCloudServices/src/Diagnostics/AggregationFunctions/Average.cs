/*
 * Computes the arithmetic mean of a list for each numeric type by summing into a long, double or
 * decimal accumulator and dividing by the count. Every overload throws the exception ValidateInput
 * returns for null input, and answers zero for an empty list before summing. Integral overloads
 * truncate the mean; double, float and decimal keep the fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Average that aggregates values (avoiding data type overflow)
// and divides by the sample size.
// If overflow happens, exception is thrown.
// If valueList has values like [15, 20] average will return 17.
// If valueList has values like [15, 20, 23] average will return 19 (19,33 truncated).

namespace Obrotro.CloudServices.Diagnostics.AggregationFunctions
{
    public static class Average
    {
        /// <summary>
        /// Summing into long before dividing keeps the byte sum from wrapping; the quotient is
        /// truncated, so [1, 2] averages to 1.
        /// </summary>
        public static byte Function(IList<byte> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            // Even int.MaxValue bytes of 255 sum to about 5.5e11, far inside long range, so this
            // checked addition cannot throw here.
            var sum = valueList.Aggregate((long)0, (current, value) => checked(current + value));

            return (byte)(sum / valueList.Count);
        }

        public static short Function(IList<short> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            var sum = valueList.Aggregate((long)0, (current, value) => checked(current + value));

            return (short)(sum / valueList.Count);
        }

        public static int Function(IList<int> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            var sum = valueList.Aggregate((long)0, (current, value) => checked(current + value));

            // Integer division truncates toward zero, so [-15, -20] gives -35 / 2 = -17, not -18.
            return (int)(sum / valueList.Count);
        }

        public static long Function(IList<long> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            // With long inputs the accumulator is no wider than the values, so [long.MaxValue, 1]
            // throws OverflowException even though its mean would fit.
            var sum = valueList.Aggregate((long)0, (current, value) => checked(current + value));

            return sum / valueList.Count;
        }

        public static double Function(IList<double> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            var sum = valueList.Aggregate((double)0, (current, value) => current + value);

            // A double sum past double.MaxValue becomes infinity instead of throwing, so it is
            // reported as an OverflowException here.
            if (double.IsInfinity(sum))
            {
                throw new OverflowException(nameof(valueList));
            }

            return sum / valueList.Count;
        }

        public static float Function(IList<float> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return 0;
            }

            // Floats accumulate in double, so two float.MaxValue values sum to about 6.8e38
            // without reaching infinity, and their mean casts back to float.MaxValue.
            var sum = valueList.Aggregate((double)0, (current, value) => current + value);

            if (double.IsInfinity(sum))
            {
                throw new OverflowException(nameof(valueList));
            }

            return (float)(sum / valueList.Count);
        }

        public static decimal Function(IList<decimal> valueList)
        {
            var exception = ValidateInput(valueList);
            if (exception != null)
            {
                throw exception;
            }

            if (valueList.Count == 0)
            {
                return decimal.Zero;
            }

            decimal sum = 0;

            // Decimal addition throws OverflowException by itself when the sum leaves decimal
            // range; the division keeps fractions, so [15, 20] gives 17.5.
            sum = valueList.Aggregate(sum, (current, value) => current + value);

            return sum / valueList.Count;
        }

        /// <summary>
        /// Returns the exception rather than throwing it, leaving each overload to throw; only a
        /// null list is rejected, otherwise null comes back.
        /// </summary>
        private static Exception ValidateInput<T>(IList<T> valueList)
        {
            if (valueList == null)
            {
                return new ArgumentNullException(nameof(valueList));
            }

            return null;
        }
    }
}
