/*
 * Event data pairing a button identifier with its new target.
 */
using System;

namespace Obrotro.Cmp
{
    public class ButtonRedirectionArgs : EventArgs
    {
        /// <summary>
        /// Internal setters: only this assembly can fill these values.
        /// </summary>
        public ButtonId ButtonId { get; internal set; }
        public ButtonTarget NewButtonTarget { get; internal set; }
    }
}
