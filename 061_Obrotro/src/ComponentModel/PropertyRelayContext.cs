using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Obrotro.Expressions;

namespace Obrotro.ComponentModel
{
    ///<summary>
    /// Relays the value of a source object's properties to a destination 
    /// object with an optional conversion of values.
    /// </summary>
    public sealed class PropertyRelayContext : IDisposable
    {
        /// <summary>
        /// Holds this context only weakly and is what the source's PropertyChanged event keeps
        /// alive, so the source never roots this context.
        /// </summary>
        private readonly WeakPropertyRelayContext _weakPropertyRelayContext;

        /// <summary>
        /// Keyed by source property name. A null value means the named property was not found on
        /// the source type.
        /// </summary>
        private readonly IDictionary<string, PropertyInfo> _srcPropertyMap;
        /// <summary>
        /// Keyed by source property name too, not by destination name, so Relay can look up both
        /// sides with the one name it gets from PropertyChanged.
        /// </summary>
        private readonly IDictionary<string, PropertyInfo> _dstPropertyMap;

        private readonly WeakReference _source;
        private readonly WeakReference _destination;

        /// <summary>
        /// These watchers call RelayAll when something the predicate or converter expression reads
        /// changes, so the destination is refreshed even when no source property changed.
        /// </summary>
        private readonly ExpressionWatcher _predicateWatcher;
        private readonly ExpressionWatcher _converterWatcher;

        /// <summary>
        /// Null when no expression was given. Null means every value passes and is relayed
        /// unchanged.
        /// </summary>
        private readonly Func<object, bool> _predicate;
        private readonly Func<object, object> _converter;

        ///<summary>
        /// Basic constructor for one way relay of attributes between two objects.
        ///</summary>
        ///<param name="source">A source object that we are relaying from.</param>
        ///<param name="destination">A destination object that we are relaying to.</param>
        ///<param name="predicateExpr">The predicate used to determine if the value is
        ///   relayed to the binding target (true) or not (false).</param>
        ///<param name="converterExpr">The converter used to translate the source value
        ///   to the binding target value.</param>
        ///<param name="propertyMap">Source and destination property names.</param>
        internal PropertyRelayContext(INotifyPropertyChanged source, object destination,
            IDictionary<string, string> propertyMap,
            Expression<Func<object, bool>> predicateExpr,
            Expression<Func<object, object>> converterExpr)
        {
            // Must exist before the handler is attached below, because the subscription goes
            // through this wrapper and not through this object.
            _weakPropertyRelayContext = new WeakPropertyRelayContext(this);


            // Build dictionaries that map relay property names to source and destination properties.
            Type srcType = source.GetType();
            Type dstType = destination.GetType();
            _srcPropertyMap = propertyMap.Keys.ToDictionary(x => x, x => srcType.GetProperty(x));
            // A null destination name in the map means the destination property has the same name
            // as the source property.
            _dstPropertyMap = propertyMap.Keys.ToDictionary(x => x, x => dstType.GetProperty(propertyMap[x] ?? x));

            // Keep weak references so we don't interfere with garbage collection.
            _source = new WeakReference(source);
            _destination = new WeakReference(destination);

            // Set any delegates and watch expressions.
            source.PropertyChanged += _weakPropertyRelayContext.OnSourcePropertyChanged;

            // Both the compiled delegate and the watcher come from the same expression. The
            // delegate evaluates values and the watcher only signals that a re-evaluation is due.
            if (null != predicateExpr)
            {
                _predicate = predicateExpr.Compile();
                _predicateWatcher = new ExpressionWatcher(predicateExpr);
                _predicateWatcher.ExpressionChanged += (s, e) => RelayAll();
            }

            if (null != converterExpr)
            {
                _converter = converterExpr.Compile();
                _converterWatcher = new ExpressionWatcher(converterExpr);
                _converterWatcher.ExpressionChanged += (s, e) => RelayAll();
            }

            // Pushes the current values once so the destination matches the source before any
            // change event arrives.
            RelayAll();
        }


        private void RelayAll()
        {
            // Iterates the keys, which are source property names. Keys missing from either map are
            // ignored by Relay.
            foreach (string propertyName in _srcPropertyMap.Keys)
                Relay(propertyName);
        }

        /// <summary>
        /// Compiled away outside DEBUG builds, so release builds never raise this error.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ValidateProperties()
        {
            var missingSrc = new List<string>();
            var missingDst = new List<string>();
            foreach (KeyValuePair<string, PropertyInfo> entry in _srcPropertyMap)
                if (null == entry.Value)
                    missingSrc.Add(entry.Key);
            foreach (KeyValuePair<string, PropertyInfo> entry in _dstPropertyMap)
                if (null == entry.Value)
                    missingDst.Add(entry.Key);
            // Example message: "Missing source properties: A,B --AND-- Missing destination
            // properties: C". The separator appears only when both lists are non-empty.
            if (0 < missingSrc.Count || 0 < missingDst.Count)
                throw new InvalidOperationException(
                    (0 == missingSrc.Count ? String.Empty : "Missing source properties: " + String.Join(",", missingSrc.ToArray()))
                    + ((0 < missingSrc.Count && 0 < missingDst.Count) ? " --AND-- " : String.Empty)
                    + (0 == missingDst.Count ? String.Empty : "Missing destination properties: " + String.Join(",", missingDst.ToArray())));
        }

        /// <summary>
        /// Relays the value of the property. Rarely used explicitly by developers as this happens automatically.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void Relay(string propertyName)
        {
            PropertyInfo src;
            PropertyInfo dst;
            // Names not in the map return quietly, for example PropertyChanged for an unrelated
            // property or a null or empty name.
            if (null == propertyName
                || !_srcPropertyMap.TryGetValue(propertyName, out src)
                || !_dstPropertyMap.TryGetValue(propertyName, out dst))
                return;

            // Make sure the destination object is still there. If it isn't, disconnect
            // the relay and return.
            object destination = _destination.Target;
            // A collected destination is the signal to unhook from the source. Without this the
            // handler would keep firing for nothing.
            if (null == destination)
            {
                Disconnect();
                return;
            }

            // Make sure the source object is still there.
            var sourceObject = _source.Target as INotifyPropertyChanged;
            // If the source has been collected, nothing is relayed, but the relay stays connected.
            if (null != sourceObject)
            {
                object value = src.GetValue(sourceObject, null);
                // The predicate sees the raw source value before conversion. A rejected value
                // leaves the destination unchanged.
                if (null == _predicate || _predicate(value))
                {
                    if (null != _converter)
                        value = _converter(value);
                    dst.SetValue(destination, value, null);
                }
            }
        }

        ///<summary>
        /// Disconnects the two objects, halting all further state transfers. This will also
        /// be called when the destination object has been collected by the garbage collector.
        ///</summary>
        public void Disconnect()
        {
            // Make sure the source object is still there.
            var src = _source.Target as INotifyPropertyChanged;
            if (null != src)
                src.PropertyChanged -= _weakPropertyRelayContext.OnSourcePropertyChanged;
        }

        /// <summary>
        ///  Removes the delegate set on the source object.
        /// </summary>
        public void Dispose()
        {
            // Only removes the source handler. The watchers stay subscribed to their expressions.
            Disconnect();
            GC.SuppressFinalize(this);
        }

        // To prevent memory leaks, hook up a weak event handler from the source to the destination.
        //
        // Here are the important references, show as A --> B meaning A has a reference to B
        //     Case 1: destination --> source
        //     Case 2: source --> destination
        //
        // Note that PropertyRelayContext cannot hold a strong reference to source or destination, otherwise
        // one will never get GC'ed. For the same reason, WeakPropertyRelayContext cannot hold a strong reference
        // to PropertyRelayContext.
        //
        // For Case 1, the reference looks like this:
        // [Dest] --> [PropertyRelayContext] --> [Source] --> [WeakPropertyRelayContext] --> [PropertyRelayContext (this)]
        // As soon as Dest is no longer strongly referenced, PropertyRelayContext and WeakPropertyRelayContext
        // will no longer be referenced and can be garbage collected.
        //
        // For Case 2, the reference looks like this:
        // [Source] -STRONG-> [WeakPropertyRelayContext] --> [PropertyRelayContext] --> [Dest]
        // WeakPropertyRelayContext only holds PropertyRelayContext weakly, so it won't prevent the garbage
        // collector from collecting it. Once PropertyRelayContext is gone, the handler on Source unhooks
        // itself the next time Source raises PropertyChanged.
        private sealed class WeakPropertyRelayContext : WeakReference
        {
            public WeakPropertyRelayContext(PropertyRelayContext target) : base(target) { }

            public void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Null once this context has been collected, which is possible because only a weak
                // reference is held.
                var target = (PropertyRelayContext) Target;
                if (null != target)
                {
                    target.Relay(e.PropertyName);
                }
                else
                {// Unhook since we're no longer alive
                    // Unhooks through the sender, because this wrapper keeps no reference to the
                    // source.
                    var src = sender as INotifyPropertyChanged;
                    if (null != src)
                        src.PropertyChanged -= OnSourcePropertyChanged;
                }
            }
        }
    }
}
