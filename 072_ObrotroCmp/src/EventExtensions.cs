/*
 * Extension methods that invoke a plain, generic or property-changed event handler with the given
 * sender and arguments, and do nothing when the handler is null.
 */
namespace Obrotro.Cmp {
    #region Using Directives
    using System;
    using System.ComponentModel;
    #endregion

    internal static class EventExtensions {
        public static void Raise(this EventHandler handler, object sender, EventArgs args) {
            // The handler is a parameter, so it is a copy that cannot become null between this
            // check and the call.
            if (handler != null) {
                handler(sender, args);
            }
        }
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs {
            if (handler != null) {
                handler(sender, args);
            }
        }
        public static void Raise(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs args) {
            if (handler != null) {
                handler(sender, args);
            }
        }
    }
}
