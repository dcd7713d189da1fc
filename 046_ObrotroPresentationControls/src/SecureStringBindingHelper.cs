/*
 * Holds a plain string and a SecureString side by side. It hands reads and writes over to internal
 * subscribers through events. GetValue raises ReadRequested first so a subscriber can fill
 * SecureData. SetValue stores the string, then raises WriteRequested. If no handler is attached,
 * GetValue returns whatever SecureData already holds, which is null if nothing ever set it.
 */
using System;
using System.Security;

namespace Obrotro.Presentation.Controls
{
    public sealed class SecureStringBindingHelper
    {
        public event EventHandler ValueChanged;

        public SecureStringBindingHelper()
        {
        }

        public SecureStringBindingHelper(string initialValue)
        {
            Data = initialValue;
        }

        public SecureString GetValue()
        {
            OnReadRequested();
            return SecureData;
        }

        public void SetValue(string value)
        {
            Data = value;
            OnWriteRequested();
        }

        internal string Data { get; set; }

        internal SecureString SecureData { get; set; }

        /// <summary>
        /// Internal code raises this to notify public ValueChanged listeners.
        /// </summary>
        internal void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        internal event EventHandler ReadRequested;

        private void OnReadRequested()
        {
            ReadRequested?.Invoke(this, EventArgs.Empty);
        }

        internal event EventHandler WriteRequested;

        private void OnWriteRequested()
        {
            WriteRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
