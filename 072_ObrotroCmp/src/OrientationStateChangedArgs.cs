using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// The event args sent from the OrientationStateChanged event.
    /// </summary>
    public class OrientationStateChangedArgs : EventArgs
    {
        /// <summary>
        /// The raw short values are passed through unchanged; OrientationState does the decoding.
        /// </summary>
        internal OrientationStateChangedArgs(short deviceOrientation, short appOrientation, short orientationFlags)
        {
            NewState = new OrientationState(deviceOrientation, appOrientation, orientationFlags);
        }

        /// <summary>
        /// A representation of the new orientation state.
        /// </summary>
        public OrientationState NewState { get; private set; }
    }
}
