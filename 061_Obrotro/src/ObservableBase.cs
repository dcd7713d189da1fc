using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Obrotro.Properties;

namespace Obrotro
{
    /// <summary>
    /// Provides infrastructure to aid in observing object state changes.
    /// </summary>
    /// <remarks>
    /// Subscribers to this type may register callback delegates. These callbacks can
    /// be triggered by guarded property setters that check for modification before
    /// modifying property state allowing for optimized interaction between loosely
    /// coupled components. The security of the callback mechanism is dependent upon
    /// the property setter guards.
    /// </remarks>
    public abstract class ObservableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The owning thread is captured at construction. Get, Set and the registration methods
        /// throw on any other thread.
        /// </summary>
        private readonly int _threadId;
        /// <summary>
        /// Values are stored by property name only. A property that was never set reads as
        /// default(T).
        /// </summary>
        private readonly IDictionary<string, object> _propertyCollection = new Dictionary<string, object>();
        private readonly IList<PropertyChangeCallback> _propertyChangeCallbacks = new List<PropertyChangeCallback>();

        /// <summary>
        /// The empty-string key holds callbacks registered with matchAll. They run only when a
        /// change is raised with a null or empty name, not for every named property.
        /// </summary>
        private readonly Dictionary<string, IList<PropertyChangeCallback>> _propertyChangeRegistrations
            = new Dictionary<string, IList<PropertyChangeCallback>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableBase" /> class.
        /// </summary>
        protected ObservableBase()
        {
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Verifies the name of a property against the name of a specified property
        /// expression. Matches against null or empty property names will return true.
        /// </summary>
        /// <param name="propertyName">
        /// The name of a property.
        /// </param>
        /// <param name="propertyExpression">
        /// A lambda expression that references a property.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <returns>
        /// True if the specified property name matches the property name of the lambda
        /// expression; otherwise, false.
        /// </returns>
        public static bool IsProperty<T>(string propertyName, Expression<Func<T>> propertyExpression)
        {
            // A null or empty name counts as a match, since PropertyChanged uses an empty name to
            // mean that all properties changed.
            return IsProperty(propertyName, propertyExpression, true);
        }

        /// <summary>
        /// Verifies the name of a property against the name of a specified property
        /// expression. If <paramref name="matchAll"/> is true, matches against null or
        /// empty property names will return true.
        /// </summary>
        /// <param name="propertyName">
        /// The name of a property.
        /// </param>
        /// <param name="propertyExpression">
        /// A lambda expression that references a property.
        /// </param>
        /// <param name="matchAll">
        /// True to indicate that a match should be made against any property; false to
        /// perform a exact match on property name only.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <returns>
        /// True if the specified property name matches the property name of the lambda
        /// expression; otherwise, false.
        /// </returns>
        public static bool IsProperty<T>(string propertyName, Expression<Func<T>> propertyExpression, bool matchAll)
        {
            if (string.IsNullOrEmpty(propertyName) && matchAll)
            {
                return true;
            }

            // Only the member name is compared, ordinally, so same-named properties on different
            // types match.
            return propertyName == NameOf(propertyExpression);
        }

        /// <summary>
        /// Gets the value of a property.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression that represents the property.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <returns>
        /// The value of the property.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected T Get<T>(Expression<Func<T>> propertyExpression)
        {
            VerifyAccess();

            return GetProperty<T>(NameOf(propertyExpression));
        }

        /// <summary>
        /// Sets the value of a property.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression that represents the property.
        /// </param>
        /// <param name="value">
        /// The new value of the property.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected void Set<T>(Expression<Func<T>> propertyExpression, T value)
        {
            VerifyAccess();

            var propertyName = NameOf(propertyExpression);
            // Reading the old value runs the thread check a second time.
            var originalValue = Get(propertyExpression);

            // Static object.Equals treats two nulls as equal. Setting a never-set property to
            // default(T) therefore stores nothing and raises nothing.
            if (Equals(value, originalValue))
            {
                return;
            }

            // The value is stored before notifying, so handlers that read the property see the new
            // value.
            SetProperty(propertyName, value);
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Registers a delegate that will be invoked when a property value changes.
        /// </summary>
        /// <param name="action">
        /// A delegate that accepts the property name as a parameter.
        /// </param>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected void RegisterPropertyChangeHandler(PropertyChangeCallback action)
        {
            VerifyAccess();

            // Duplicates are allowed, and the same delegate added twice runs twice. Callbacks are
            // never removed, so their targets stay referenced for this object's lifetime.
            _propertyChangeCallbacks.Add(action);
        }

        /// <summary>
        /// Registers a delegate that will be invoked when a specific property's value
        /// changes. This delegate will also be invoked when any any property value
        /// changes.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression that represents the property for which the delegate should be
        /// registered.
        /// </param>
        /// <param name="action">
        /// A delegate that accepts the property name as a parameter.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected void WhenPropertyChanges<T>(Expression<Func<T>> propertyExpression, PropertyChangeCallback action)
        {
            VerifyAccess();

            WhenPropertyChanges(propertyExpression, action, true);
        }

        /// <summary>
        /// Registers a delegate that will be invoked when a specific property's value
        /// changes.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression that represents the property for which the delegate should be
        /// registered.
        /// </param>
        /// <param name="action">
        /// A delegate that accepts the property name as a parameter.
        /// </param>
        /// <param name="matchAll">
        /// True to indicate that the delegate should be invoked when any property value
        /// changes; false to indicate that the delegate should only be invoked when the
        /// specified property value changes.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected void WhenPropertyChanges<T>(Expression<Func<T>> propertyExpression, PropertyChangeCallback action, bool matchAll)
        {
            VerifyAccess();

            RegisterAction(NameOf(propertyExpression), action);
            if (matchAll)
            {
                // Storing the delegate again under the empty key also makes it run for a null or
                // empty property name.
                RegisterAction(string.Empty, action);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression referencing a property.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property.
        /// </typeparam>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // There is no thread check here, so handlers run on whichever thread calls this.
            RaisePropertyChanged(NameOf(propertyExpression));
        }

        /// <summary>
        /// Invokes all registered delegates.
        /// </summary>
        protected void InvokeAllRegisteredActions()
        {
            // Each callback receives null as the name. The empty key is skipped so matchAll
            // callbacks run once, not twice. Global callbacks run last, and a callback that
            // registers another delegate during this loop throws InvalidOperationException.
            var actions =
                _propertyChangeRegistrations.Where(x => !string.IsNullOrEmpty(x.Key)).SelectMany(x => x.Value).Concat(
                    _propertyChangeCallbacks);
            foreach (var item in actions)
            {
                item(null);
            }
        }

        /// <summary>
        /// Returns a value indicating if the calling thread is the object owner.
        /// </summary>
        /// <returns>
        /// True if the calling thread is the object owner; false otherwise.
        /// </returns>
        protected bool CheckAccess()
        {
            return _threadId == Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Ensures that the calling thread is the object owner.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Caller called this method from a thread other than the one that originally
        /// created this instance.
        /// </exception>
        protected void VerifyAccess()
        {
            if (!CheckAccess())
            {
                throw new InvalidOperationException(Resources.InvalidThreadContext);
            }
        }

        // Registers a delegate for invocation on the specified property name.
        private void RegisterAction(string propertyName, PropertyChangeCallback action)
        {
            IList<PropertyChangeCallback> item;
            if (!_propertyChangeRegistrations.TryGetValue(propertyName, out item))
            {
                item = new List<PropertyChangeCallback>();
                _propertyChangeRegistrations[propertyName] = item;
            }

            item.Add(action);
        }

        // Raises the PropertyChanged event and invokes all registered delegates.
        private void RaisePropertyChanged(string propertyName)
        {
            // The order is the event, then the callbacks for this name, then the global callbacks.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            IList<PropertyChangeCallback> registeredActions;
            // A null name maps to the empty key. When nothing is registered, the list stays null
            // and is replaced by an empty sequence.
            _propertyChangeRegistrations.TryGetValue(propertyName ?? string.Empty, out registeredActions);

            var actions = registeredActions;
            var allCallbacks = actions ?? Enumerable.Empty<PropertyChangeCallback>();
            foreach (var item in allCallbacks.Concat(_propertyChangeCallbacks))
            {
                item(propertyName);
            }
        }

        // Gets the value of a strongly-typed property.
        private T GetProperty<T>(string propertyName)
        {
            object value;
            // Reading a stored value with a different T throws InvalidCastException.
            return !_propertyCollection.TryGetValue(propertyName, out value) ? default(T) : (T)value;
        }

        // Sets the value of a strongly-typed property.
        private void SetProperty<T>(string propertyName, T propertyValue)
        {
            _propertyCollection[propertyName] = propertyValue;
        }

        // Gets the property name from a lambda expression.
        private static string NameOf<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            // Only direct member access is accepted, so () => Address.City yields "City". A method
            // call or conversion body throws ArgumentException.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(Resources.ExpressionMustReferToAProperty, nameof(propertyExpression));
            }

            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Represents a method that will be conditionally invoked when a property value
        /// changes.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property whose value has changed.
        /// </param>
        public delegate void PropertyChangeCallback(string propertyName);
    }
}
