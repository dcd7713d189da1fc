using System;
using System.Windows;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Event args on viewport origin changed.
    /// </summary>
    public class ViewportOriginChangedArgs : EventArgs
    {
        /// <summary>
        /// Constructor - internal, so can be called only in CMP.
        /// </summary>
        /// <param name="origin">Viewport origin.</param>
        internal ViewportOriginChangedArgs(Point origin)
        {
            // Point is a struct, so the stored origin cannot change after the event is raised.
            ViewportOrigin = origin;
        }

        /// <summary>
        /// The new viewport origin.
        /// </summary>
        public Point ViewportOrigin { get; private set; }
    }
}
