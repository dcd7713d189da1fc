using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// The event args sent from the KeyboardStateChanged event.
    /// </summary>
    public class KeyboardStateChangedArgs : EventArgs
    {
        /// <summary>
        /// Only the library constructs these args; a null state is rejected so handlers can always
        /// read NewState without a null check.
        /// </summary>
        internal KeyboardStateChangedArgs(KeyboardState state)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            NewState = state;
        }

        public KeyboardState NewState { get; private set; }
    }
}
