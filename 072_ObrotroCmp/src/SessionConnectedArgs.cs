using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Event args for the Connected event.
    /// </summary>
    public class SessionConnectedArgs : EventArgs
    {
        /// <summary>
        /// The ClientState if available. May be null.
        /// </summary>
        public ClientState NewState { get; internal set; }
    }
}
