/*
 * Defines the data carried by display-state notifications. DisplayState holds four optional values
 * that only code in this assembly can set, and DisplayStateChangedArgs wraps one non-null
 * DisplayState for an event. Dpi is an immutable pair of doubles compared by value through Equals,
 * == and !=. The assembly attributes silence CA1307 for string IndexOf and StartsWith calls.
 */
using System;
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

[assembly: System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.IndexOf(System.String)")]
[assembly: System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.StartsWith(System.String)")]

namespace Obrotro.Cmp
{
    #region DisplayState object and event args

    // immutable notification object passed between ICA Client and Cmp.Client
    public class DisplayState
    {
        /// <summary>
        /// All four values start null, so any value not set afterwards reads as null.
        /// </summary>
        internal DisplayState()
        {
            ColorDepth = null;
            Dpi = null;
            Resolution = null;
            ScreenSize = null;
        }
        public int? ColorDepth { get; internal set; }
        public Dpi Dpi { get; internal set; }
        public Size? Resolution { get; internal set; }
        public ScreenSize ScreenSize { get; internal set; }
    }

    public class DisplayStateChangedArgs : EventArgs
    {
        private DisplayState displayState;

        internal DisplayStateChangedArgs(DisplayState state)
        {
            // Rejecting null here means NewState never returns null.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            displayState = state;
        }

        public DisplayState NewState
        {
            get { return displayState; }
        }
    }

    #endregion

    #region Dpi operations

    // Immutable POD, not derived from anything.
    public class Dpi
    {
        readonly double xDpi;
        readonly double yDpi;

        public Dpi(double x, double y)
        {
            xDpi = x;
            yDpi = y;
        }

        public double X
        {
            get { return xDpi; }
        }

        public double Y
        {
            get { return yDpi; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The cast to object before the null test compares references directly instead of
            // going through the overloaded == operator.
            Dpi dpiObj = obj as Dpi;
            if ((object)dpiObj == null)
            {
                return false;
            }
            return xDpi == dpiObj.xDpi && yDpi == dpiObj.yDpi;
        }

        public bool Equals(Dpi obj)
        {
            if ((object)obj == null)
            {
                return false;
            }

            return xDpi == obj.xDpi && yDpi == obj.yDpi;
        }

        public override int GetHashCode()
        {
            // Each component is truncated to int before XOR. For example, 96 and 120 give 96 ^ 120
            // = 24. Equal values always hash alike, and 96.4 hashes the same as 96.
            return (int)xDpi ^ (int)yDpi;
        }

        public static bool operator ==(Dpi lhs, Dpi rhs)
        {
            // This covers the same instance and two nulls, so null == null is true.
            if (Object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            if ((object)lhs == null || (object)rhs == null)
            {
                return false;
            }
            return lhs.xDpi == rhs.xDpi && lhs.yDpi == rhs.yDpi;
        }

        public static bool operator !=(Dpi lhs, Dpi rhs)
        {
            // Negating == keeps the null rules identical for both operators.
            return !(lhs == rhs);
        }
    }
    #endregion

}
