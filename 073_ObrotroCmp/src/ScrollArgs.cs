/*
 * Event data holding a horizontal and a vertical offset, both freely settable doubles with no
 * range checks.
 */
using System;

namespace Obrotro.Cmp
{
    public class ScrollArgs : EventArgs
    {
        public double HorizontalOffset
        {
            get;
            set;
        }

        public double VerticalOffset
        {
            get;
            set;
        }
    }
}
