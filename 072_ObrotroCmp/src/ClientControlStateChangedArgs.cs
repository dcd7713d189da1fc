namespace Obrotro.Cmp
{
    using System;

    /// <summary>
    /// Defines the event arguments raised when the client's on-screen controls
    /// are shown or hidden.
    /// </summary>
    /// <remarks>
    /// These are raised regardless of whether or not the <see cref="P:CanControl"/>
    /// property is <c>true</c>.  An SDK application should respond to the change,
    /// even if it cannot directly control whether the change occurs or not.
    /// </remarks>
    public class ClientControlStateChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether on-screen controls are visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if on-screen controls are visible, <c>false</c> otherwise.
        /// </value>
        public bool OnScreenControlsVisible
        {
            // Visibility is raised whether or not CanControl is true, because the client can
            // change it on its own.
            get;
            // Only the SDK assembly sets this value, so handlers receive it read-only.
            internal set;
        }
    }
}
