/*
 * Reduces a list to a running mean that starts at the first value and moves halfway toward each
 * later value, so no sum is ever held. Every overload throws the exception ValidateInput returns
 * for null input, returns zero for an empty list, then walks the list with a flag marking whether
 * the mean has been seeded. Later values therefore weigh more than earlier ones.
 */
using System;
using System.Collections.Generic;

// Safe Average that moves the mean halfway towards each new value
// (truncating for integral types), so no running sum can overflow.
// Use this logic to keep an accurate mean values over time until the value changes drastically.
// If valueList has values like [15, 20] average will return 17.
// If valueList has values like [15, 20, 23] average will return 20 (midpoint of 17 and 23).

namespace Obrotro.CloudServices.Diagnostics.AggregationFunctions
{
    public static class SafeAverage
    {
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

            // The flag marks whether mean has been seeded; without it the first value would be
            // halved toward the initial zero, turning [15, 20] into 7 then 13 instead of 17.
            var result = false;
            byte mean = 0;

            foreach (byte value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // Operands promote to int, so the gap is at most 255 and half of it at most
                    // 127, which the checked byte cast accepts; the step lands between mean and
                    // value, so the second cast also fits.
                    var midPoint = checked((byte)(Math.Abs(mean > value ? mean - value : value - mean) / 2));
                    mean = checked((byte)(mean > value ? mean - midPoint : mean + midPoint));
                }
            }

            return mean;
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

            var result = false;
            short mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // The gap of two shorts can reach 65535 in int arithmetic, and halving brings
                    // it to at most 32767, so the checked short casts do not throw.
                    var midPoint = checked((short)(Math.Abs(mean > value ? mean - value : value - mean) / 2));
                    mean = checked((short)(mean > value ? mean - midPoint : mean + midPoint));
                }
            }

            return mean;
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

            var result = false;
            var mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // Here the gap is computed in int itself, so the checked subtraction throws
                    // OverflowException when values are more than int.MaxValue apart, e.g. mean
                    // int.MaxValue and value -1.
                    var midPoint = Math.Abs(mean > value ? checked(mean - value) : checked(value - mean)) / 2;
                    // Halving truncates toward zero: mean 20 and value 15 give a gap of 5, a step
                    // of 2 and mean 18, so a truncated step leaves the mean short of the exact
                    // midpoint.
                    mean = mean > value ? checked(mean - midPoint) : checked(mean + midPoint);
                }
            }

            return mean;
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

            var result = false;
            long mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // A gap of 1 gives a step of 0, so once mean and value are adjacent the mean
                    // stops moving: mean 5 and value 6 stay at 5.
                    var midPoint = Math.Abs(mean > value ? mean - value : value - mean) / 2;
                    mean = mean > value ? mean - midPoint : mean + midPoint;
                }
            }

            return mean;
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

            var result = false;
            double mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // Halving is exact here, so [15, 20, 23] gives 15, then 17.5, then 20.25,
                    // where the integral overloads give 20.
                    var midPoint = Math.Abs(mean > value ? mean - value : value - mean) / 2;
                    mean = mean > value ? mean - midPoint : mean + midPoint;
                }
            }

            return mean;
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

            var result = false;
            float mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // The running mean stays in float, so each step is rounded to float precision,
                    // unlike Average, which accumulates floats in double.
                    var midPoint = Math.Abs(mean > value ? mean - value : value - mean) / 2;
                    mean = mean > value ? mean - midPoint : mean + midPoint;
                }
            }

            return mean;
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

            var result = false;
            decimal mean = 0;

            foreach (var value in valueList)
            {
                if (!result)
                {
                    mean = value;
                    result = true;
                }
                else
                {
                    // Decimal halving keeps the fraction too, so mean 17 and value 18 give 17.5
                    // rather than staying at 17 as the integral overloads do.
                    var midPoint = Math.Abs(mean > value ? mean - value : value - mean) / 2;
                    mean = mean > value ? mean - midPoint : mean + midPoint;
                }
            }

            return mean;
        }

        /// <summary>
        /// Only a null list produces an exception; callers throw it, and a null return lets them
        /// proceed.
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
