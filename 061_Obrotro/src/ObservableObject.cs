/*
 * Stores property values in a dictionary keyed by property name, and raises PropertyChanged plus
 * registered callbacks when Set actually changes a value. Derived classes read and write
 * properties through lambdas such as () => Name, and NameOf turns each lambda into the key.
 * Callbacks are kept in lists per property name, with the empty-string key holding those
 * registered with matchAll, and a separate list is invoked on every raise. Most protected methods
 * first check that the caller is on the thread that constructed the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace Obrotro
{
    /// <summary>
    /// Base class implementing <see cref="INotifyPropertyChanged"/> with per-property change callbacks.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public delegate void PropertyChangeCallback(string propertyName);

        #region Private Fields

        /// <summary>
        /// Backing store for Get and Set; a name with no entry reads back as default(T).
        /// </summary>
        private readonly IDictionary<string, object> _propertyCollection = new Dictionary<string, object>();

        /// <summary>
        /// Callbacks invoked on every raise whatever the property name, after the name-specific
        /// ones.
        /// </summary>
        private readonly IList<PropertyChangeCallback> _propertyChangeCallbacks = new List<PropertyChangeCallback>();

        /// <summary>
        /// The empty-string key collects callbacks registered with matchAll; RaisePropertyChanged
        /// reaches them only when raised with a null or empty name.
        /// </summary>
        private readonly Dictionary<string, IList<PropertyChangeCallback>> _propertyChangeRegistrations =
            new Dictionary<string, IList<PropertyChangeCallback>>();

        private readonly int _threadId;

        #endregion

        #region Public Events, Properties

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        protected ObservableObject()
        {
            // Captured once so that CheckAccess can compare later callers against the constructing
            // thread.
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        #endregion

        #region Public Methods

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static bool IsProperty<T>(string propertyName, Expression<Func<T>> propertyExpression)
        {
            return IsProperty(propertyName, propertyExpression, true);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static bool IsProperty<T>(string propertyName, Expression<Func<T>> propertyExpression, bool matchAll)
        {
            // With matchAll, a null or empty name counts as "all properties": IsProperty(null, ()
            // => Name) is true, while IsProperty("Age", () => Name) is false. The expression is
            // not validated on this path.
            if (string.IsNullOrEmpty(propertyName) && matchAll)
            {
                return true;
            }

            return propertyName == NameOf(propertyExpression);
        }

        #endregion

        #region Protected Methods

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected T Get<T>(Expression<Func<T>> propertyExpression)
        {
            VerifyAccess();
            return GetProperty<T>(NameOf(propertyExpression));
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void Set<T>(Expression<Func<T>> propertyExpression, T value)
        {
            VerifyAccess();
            var propertyName = NameOf(propertyExpression);
            // An unset property reads as default(T), so for an int property that was never set,
            // Set(() => Count, 0) returns here and raises nothing.
            var propertyValue = Get(propertyExpression);
            // The static object.Equals handles null on either side without throwing.
            if (Equals(value, propertyValue))
            {
                return;
            }

            // The value is stored before raising, so handlers that call Get see the new value.
            SetProperty(propertyName, value);
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Registers the property change handler.
        /// </summary>
        /// <param name="action">The action.</param>
        protected void RegisterPropertyChangeHandler(PropertyChangeCallback action)
        {
            VerifyAccess();
            // Duplicates are not filtered; a callback added twice runs twice per change.
            _propertyChangeCallbacks.Add(action);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void WhenPropertyChanges<T>(Expression<Func<T>> propertyExpression, PropertyChangeCallback action)
        {
            VerifyAccess();
            WhenPropertyChanges(propertyExpression, action, true);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected void WhenPropertyChanges<T>(Expression<Func<T>> propertyExpression, PropertyChangeCallback action, bool matchAll)
        {
            VerifyAccess();
            // The callback lands both in the named list and, with matchAll, in the empty-key list,
            // so a single raise with a null name or with this property's name each call it once.
            RegisterAction(NameOf(propertyExpression), action);
            if (matchAll)
            {
                RegisterAction(string.Empty, action);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(NameOf(propertyExpression));
        }

        protected void InvokeAllRegisteredActions()
        {
            // The empty key is skipped because its callbacks also sit in a named list; including
            // it would call matchAll callbacks twice. Every callback receives null as the name.
            var combinedCallbacks = _propertyChangeRegistrations
                .Where(x => !string.IsNullOrEmpty(x.Key))
                .SelectMany(x => x.Value)
                .Concat(_propertyChangeCallbacks);

            foreach (var callback in combinedCallbacks)
            {
                callback(null);
            }
        }

        protected bool CheckAccess()
        {
            return _threadId == Thread.CurrentThread.ManagedThreadId;
        }

        protected void VerifyAccess()
        {
            if (!CheckAccess())
            {
                throw new InvalidOperationException(Properties.Resources.InvalidThreadContext);
            }
        }

        #endregion

        #region Private Methods

        private void RegisterAction(string propertyName, PropertyChangeCallback action)
        {
            IList<PropertyChangeCallback> callbacks;
            // Creates the list for a name on its first registration.
            if (!_propertyChangeRegistrations.TryGetValue(propertyName, out callbacks))
            {
                callbacks = new List<PropertyChangeCallback>();
                _propertyChangeRegistrations[propertyName] = callbacks;
            }

            callbacks.Add(action);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null invocation.
            var handlers = PropertyChanged;
            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(propertyName));
            }

            IList<PropertyChangeCallback> callbacks;
            // A null name is mapped to the empty key, because Dictionary keys cannot be null.
            _propertyChangeRegistrations.TryGetValue(propertyName ?? string.Empty, out callbacks);
            var combinedCallbacks = (callbacks ?? Enumerable.Empty<PropertyChangeCallback>()).Concat(_propertyChangeCallbacks);
            foreach (var callback in combinedCallbacks)
            {
                callback(propertyName);
            }
        }

        private T GetProperty<T>(string propertyName)
        {
            object value;
            // The cast throws if the stored value is not a T, for example when two calls use the
            // same name with different types.
            return _propertyCollection.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        private void SetProperty<T>(string propertyName, T propertyValue)
        {
            _propertyCollection[propertyName] = propertyValue;
        }

        private static string NameOf<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            // Only a bare member access qualifies; a body wrapped in a Convert node, as happens
            // when a value-type property is boxed to object, is rejected.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(Properties.Resources.ExpressionMustReferToAProperty, "propertyExpression");
            }

            // Only the member name is returned, so same-named members on different objects map to
            // the same key.
            return memberExpression.Member.Name;
        }

        #endregion
    }
}
