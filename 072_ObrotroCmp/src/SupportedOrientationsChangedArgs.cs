using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Event args for the SupportedOrientationsChanged event.
    /// </summary>
    public class SupportedOrientationsChangedArgs : EventArgs
    {
        /// <summary>
        /// The SupportedOrientations if available. May be null.
        /// </summary>
        public SupportedOrientations NewState { get; internal set; }
    }
}
