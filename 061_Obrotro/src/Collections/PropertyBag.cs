using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;


namespace Obrotro.Collections
{
    /// <summary>
    /// A drop-in replacement for System.Data.PropertyCollection that implements INotifyPropertyChanged.
    /// 
    /// The idea here is to provide a consistent abstraction for property storage that can be substituted
    /// with a PropertyCollection for simulation-mode objects, but wraps an extended property bag in
    /// any objects backed by a persistence engine.
    /// 
    /// This has since been extended to support batching of updates.
    /// </summary>
    public sealed class PropertyBag : INotifyPropertyChanged
    {
        /// <summary>
        /// Thread that created the bag; Set outside the initialization phase and both phase methods
        /// must run on it.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private bool _initializationPhase;
        private readonly System.Data.PropertyCollection _propertyCollection = new System.Data.PropertyCollection();
        private readonly List<string> _pendingChanges = new List<string>();
        private readonly object _sync = new object();
        private readonly Guid _guid = Guid.NewGuid();

        /// <summary>Constructor.</summary>
        /// <remarks>Stores the current dispatcher thread for update events.</remarks>
        public PropertyBag()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>Enter the batch update phase.</summary>
        public void EnterInitializationPhase()
        {
            if (Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase on the wrong thread");
            }
            if (_initializationPhase)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase when already initializing");
            }
            _initializationPhase = true;
        }

        /// <summary>Leave the batch update phase, sending a notification for each affected property.</summary>
        public void LeaveInitializationPhase()
        {
            if (Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.LeaveInitializationPhase on the wrong thread");
            }
            if (!_initializationPhase)
            {
                throw new InvalidOperationException("Called PropertyBag.LeaveInitializationPhase when not initializing");
            }

            // Cleared before the replay so OnPropertyChanged raises the events instead of queueing
            // them again.
            _initializationPhase = false;
            try
            {
                foreach (string pendingChange in _pendingChanges)
                {
                    OnPropertyChanged(pendingChange);
                }
            }
            finally
            {
                // Runs even if a handler throws, so names not yet raised are dropped and the next
                // phase starts empty.
                _pendingChanges.Clear();
            }
        }

        /// <summary>Sets a value of a property in the bag.</summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <remarks>
        /// Be careful that value does not clash with existing names in the collection
        /// </remarks>
        public bool Set<T>(string name, T value)
        {
            // We deliberately allow updates to the property bag to from off the dispatcher thread during initialization.
            if (!_initializationPhase && Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.Set on the wrong thread");
            }

            lock (_sync)
            {
                // A missing key reads as default(T), so setting the default on an absent name
                // returns false and stores nothing, for example Set("Count", 0) on an empty bag.
                T oldValue = Get<T>(name);
                if (Equals(value, oldValue))
                {
                    return false;
                }

                _propertyCollection[name] = value;
            }

            // Raised outside the lock so other threads are not held while handlers run.
            OnPropertyChanged(name);
            return true;
        }

        /// <summary>Sets a strongly-typed property.</summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "It's just the way that Expressions work")]
        public bool Set<T>(Expression<Func<T>> expr, T value)
        {
            return Set(TypeInspection.NameOf(expr), value);
        }

        /// <summary>Gets a value of a property in the bag.</summary>
        /// <param name="name">Name of the property.</param>
        /// <remarks>
        /// Be careful that value does not clash with existing names in the collection
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter",
            Justification =
                "There is no way to specify this with a type parameter, and leaving it up to the " +
                "caller to cast makes handling value types problematic")]
        public T Get<T>(string name)
        {
            lock (_sync)
            {
                // PropertyCollection returns null for a missing key, which falls back to
                // default(T); a stored value of another type throws InvalidCastException, for
                // example a boxed int read as long.
                return (T) (_propertyCollection[name] ?? default(T));
            }
        }

        /// <summary>Gets a strongly-typed property.</summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "It's just the way that Expressions work")]
        public T Get<T>(Expression<Func<T>> expr)
        {
            return Get<T>(TypeInspection.NameOf(expr));
        }

        /// <summary>Copy from one PropertyBag to another PropertyBag.</summary>
        /// <param name="other">The PropertyBag to deep copy from.</param>
        /// <remarks>
        /// Even though PropertyBag is not thread safe, we need lock to read from another PropertyBag
        /// </remarks>
        public void Duplicate(PropertyBag other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // Use a consistent order to acquire locks in order to avoid deadlock
            if (_guid.CompareTo(other._guid) < 0)
            {
                // Both bags take their locks in ascending Guid order, so two opposite Duplicate
                // calls cannot each hold one lock and wait for the other.
                lock (_sync)
                {
                    lock (other._sync)
                    {
                        DuplicateInternal(other);
                    }
                }
            }
            else
            {
                // Also reached when other is this bag; Monitor locks are reentrant, so taking the
                // same lock twice does not block.
                lock (other._sync)
                {
                    lock (_sync)
                    {
                        DuplicateInternal(other);
                    }
                }
            }
        }

        private void DuplicateInternal(PropertyBag other)
        {
            IEnumerable<string> _Keys = Enumerable.Cast<string>(_propertyCollection.Keys);
                      
            IEnumerable<string> otherKeys = Enumerable.Cast<string>(other._propertyCollection.Keys);

            // Keys present only here are set to null rather than removed, and are notified only
            // when the old value was not already a default.
            foreach (string keyInOnlyCurrent in _Keys.Except(otherKeys).ToList()) // Copy to a list to avoid invalidated iterator
            {
                if (!IsDefault(_propertyCollection[keyInOnlyCurrent]))
                {
                    _propertyCollection[keyInOnlyCurrent] = null;
                    OnPropertyChanged(keyInOnlyCurrent);
                }
            }

            foreach (string keyInBoth in otherKeys)
            {
                if (!AreEqual(other._propertyCollection[keyInBoth], _propertyCollection[keyInBoth]))
                {
                    _propertyCollection[keyInBoth] = other._propertyCollection[keyInBoth];
                    OnPropertyChanged(keyInBoth);
                }
            }
        }

        private static bool AreEqual(object left, object right)
        {
            // Reference comparison only; apart from that, values match only when both are null or
            // a value type's default, for example a boxed 0 and null.
            if (left == right)
            {
                return true;
            }
            return IsDefault(left) && IsDefault(right);
        }

        private static bool IsDefault(object o)
        {
            if (o == null)
            {
                return true;
            }

            Type type = o.GetType();
            if (type.IsValueType)
            {
                // A boxed value type is default when it equals a fresh instance, for example 0,
                // false or Guid.Empty; a reference is default only when null.
                return Equals(o, Activator.CreateInstance(type));
            }

            return false;
        }

        #region INotifyPropertyChanged Members

        ///<summary>Occurs when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (_initializationPhase)
            {
                // Remove then Add keeps each name once, ordered by its latest change: changes A,
                // B, A replay as B, A.
                lock (_sync)
                {
                    _pendingChanges.Remove(name);
                    _pendingChanges.Add(name);
                }
                return;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }

}
