/*
 * Subscribes to a named event on a source object by reflection while holding the destination only
 * through a weak reference, so the subscription does not keep the destination alive. Each event
 * passes the destination, sender and args to the callback. After the destination has been
 * collected, the next event unsubscribes and clears the stored references. Callers can also end
 * the subscription early through Disconnect.
 */
using System;
using System.Reflection;

namespace Obrotro
{
    public static class WeakEventHandlerFactory
    {
        public static IWeakEventHandler Create<TEventArgs>(object source, string eventName, object destination, WeakEventHandlerCallback<TEventArgs> handler) where TEventArgs : EventArgs
        {
            return new WeakEventHandler<TEventArgs>(source, eventName, destination, handler);
        }

        /// <summary>
        /// Inherits WeakReference so that Target is the destination; the source and handler are
        /// held strongly in fields.
        /// </summary>
        private class WeakEventHandler<TEventArgs> : WeakReference, IWeakEventHandler where TEventArgs : EventArgs
        {
            private object _source;
            private EventInfo _eventInfo;
            private WeakEventHandlerCallback<TEventArgs> _handler;
            /// <summary>
            /// The source's event holds this delegate, whose target is this wrapper, so the source
            /// keeps the wrapper alive but not the destination.
            /// </summary>
            private readonly Delegate _onEventInvoker;

            public WeakEventHandler(object source, string eventName, object destination, WeakEventHandlerCallback<TEventArgs> handler) : base(destination)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("source");
                }
                if (string.IsNullOrEmpty(eventName))
                {
                    throw new ArgumentNullException("eventName");
                }
                if (destination == null)
                {
                    throw new ArgumentNullException("destination");
                }
                if (handler == null)
                {
                    throw new ArgumentNullException("handler");
                }

                _source = source;
                _handler = handler;

                var sourceType = _source.GetType();
                _eventInfo = sourceType.GetEvent(eventName);
                if (_eventInfo == null)
                {
                    throw new ArgumentException(sourceType.FullName + " does not expose an event called " + eventName, "eventName");
                }

                var eventHandlerType = _eventInfo.EventHandlerType;
                if (eventHandlerType == null)
                {
                    throw new ArgumentException(sourceType.FullName + "." + eventName + " does not have a known event handler type", "eventName");
                }

                // Binds the private OnEvent method by name to the event's own delegate type, so
                // events declared with custom handler types can be hooked. The Action expression
                // supplies the name without a string literal. A signature that cannot bind makes
                // CreateDelegate throw.
                _onEventInvoker = Delegate.CreateDelegate(eventHandlerType, this, new Action<object, TEventArgs>(OnEvent).Method.Name);
                _eventInfo.AddEventHandler(_source, _onEventInvoker);
            }

            public void Disconnect()
            {
                // Guarded so that a second call, after the fields were cleared, does not touch the
                // event again.
                if (_eventInfo != null && _source != null)
                {
                    _eventInfo.RemoveEventHandler(_source, _onEventInvoker);
                }

                _source = null;
                _eventInfo = null;
                _handler = null;
            }

            private void OnEvent(object sender, TEventArgs args)
            {
                var destination = Target;

                // The handler is skipped, and the subscription removed, when the destination has
                // been collected or Disconnect has already cleared _handler.
                if (destination != null && _handler != null)
                {
                    _handler(destination, sender, args);
                }
                else
                {
                    Disconnect();
                }
            }
        }
    }
}
