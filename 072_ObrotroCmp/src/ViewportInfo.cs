using System;
using System.Windows;
using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Holds viewport data.
    /// </summary>
    public class ViewportInfo
    {
        /// <summary>
        /// Bit values must match the flags word sent with the viewport data; a wider enum would not
        /// fit the short that carries it.
        /// </summary>
        [Flags]
        internal enum ViewportFlags : short
        {
            None = 0,
            ZoomFactorAvailable = 0x0001,
            ServerViewportAvailable = 0x0002,
            ClientViewportAvailable = 0x0004,
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal ViewportInfo(short flags, short zoomFactor, int serverLeft, int serverTop, int serverRight, int serverBottom, int clientLeft, int clientTop, int clientRight, int clientBottom)
        {
            // The zoom factor arrives as a short and is widened to double unchanged, so a raw 150
            // reports as 150.0, not 1.5.
            if (IsFlagSet(ViewportFlags.ZoomFactorAvailable, flags))
            {
                ZoomFactor = (double)zoomFactor;
            }
            else
            {
                // When a flag is clear the matching raw values are ignored, whatever they hold.
                ZoomFactor = null;
            }

            // Rect takes width and height, so right and bottom are turned into extents: left 10,
            // right 110 gives width 100. A right smaller than left makes Rect throw, since it
            // rejects negative sizes.
            if (IsFlagSet(ViewportFlags.ClientViewportAvailable, flags))
            {
                ClientViewport = new Rect(clientLeft,
                    clientTop,
                    (clientRight - clientLeft),
                    (clientBottom - clientTop));
            }
            else
            {
                ClientViewport = null;
            }

            if (IsFlagSet(ViewportFlags.ServerViewportAvailable, flags))
            {
                ServerViewport = new Rect(serverLeft,
                            serverTop,
                            (serverRight - serverLeft),
                            (serverBottom - serverTop));
            }
            else
            {
                ServerViewport = null;
            }
        }

        /// <summary>
        /// Checks if flag in the flags set - see: http://msdn.microsoft.com/en-us/library/vstudio/47zceaw7.aspx
        /// </summary>
        /// <param name="flag">Flag to check.</param>
        /// <param name="flags">Flag set to check flag state in.</param>
        private static bool IsFlagSet(ViewportFlags flag, short flags)
        {
            short value = (short)flag;
            // Comparing against the flag value rather than nonzero keeps the test correct if a
            // flag ever spans several bits.
            return (flags & value) == value;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal ViewportInfo(short flags, short zoomFactor, CMP_DISPLAY_RECT server, CMP_DISPLAY_RECT client)
            : this(flags, zoomFactor, server.Left, server.Top, server.Right, server.Bottom, client.Left, client.Top, client.Right, client.Bottom)
        {
        }

        /// <summary>
        /// The zoom factor, or null if it is not available.
        /// </summary>
        public double? ZoomFactor
        {
            get;
            private set;
        }

        /// <summary>
        /// The client viewport (local desktop).
        /// </summary>
        public Rect? ClientViewport { get; private set; }

        /// <summary>
        /// The server viewport (XenApp session).
        /// </summary>
        public Rect? ServerViewport { get; private set; }

        /// <summary>
        /// Overridden ToString to return a pretty string view of the Viewport structure.
        /// </summary>
        public override string ToString()
        {
            // Starts from the type name; each part is appended only when present, so an all-absent
            // viewport prints just the name.
            string str = base.ToString();
            if (ZoomFactor != null)
            {
                str += " ZoomFactor "
                    + ZoomFactor.ToString();
            }

            if (ServerViewport != null)
            {
                str += " ServerViewport "
                    + ServerViewport.ToString();
            }

            if (ClientViewport != null)
            {
                str += " ClientViewport "
                    + ClientViewport.ToString();
            }

            return str;
        }
    }
}
