/*
 * Wraps a source object so that bindings see the object together with named properties added at
 * run time. Each added name has a getter, and a setter only when it is writable; the indexer reads
 * and writes through these delegates. The ICustomTypeDescriptor members rebuild the property list
 * on each request from the facade's real properties plus one descriptor per added name, and those
 * descriptors route back through the indexer. Change events come both from indexer writes and from
 * any change the source reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Exposes an object to XAML bindings together with extra properties that the object itself lacks: computed ones
    /// (a getter and setter over the object) and fixed values (e.g. the edit control). Bound as Facade[Name] or
    /// through the type descriptor, e.g. {Binding ModeIndex}.
    /// </summary>
    public sealed class BindingFacade<T> : INotifyPropertyChanged, ICustomTypeDescriptor
    {
        /// <summary>
        /// Every added name has an entry in _getters, but only the writable ones have an entry in
        /// _setters; a name found only in _getters is read-only.
        /// </summary>
        private readonly Dictionary<string, Func<T, object>> _getters = new Dictionary<string, Func<T, object>>();
        private readonly Dictionary<string, Action<T, object>> _setters = new Dictionary<string, Action<T, object>>();

        public BindingFacade(T source)
        {
            Source = source;
            var notifying = source as INotifyPropertyChanged;
            // A source that does not notify produces no events here, so the facade then raises
            // PropertyChanged only for writes made through its indexer.
            if (notifying != null)
            {
                // A change of the source also changes the computed properties built over it.
                notifying.PropertyChanged += (s, e) => OnPropertyChanged(string.Empty);
            }
        }

        public T Source { get; }

        public void AddProperty<TValue>(string name, Func<T, TValue> getter, Action<T, TValue> setter)
        {
            // The typed delegates are wrapped as object delegates so that a single dictionary can
            // hold every property; the cast to TValue throws when a binding passes a value of
            // another type. Adding a name again replaces its delegates.
            _getters[name] = s => getter(s);
            _setters[name] = (s, v) => setter(s, (TValue)v);
        }

        public void AddProperty(string name, object value)
        {
            _getters[name] = s => value;
        }

        public object this[string name]
        {
            // An unknown name throws from the dictionary lookup instead of returning null.
            get { return _getters[name](Source); }
            set
            {
                Action<T, object> setter;
                if (!_setters.TryGetValue(name, out setter))
                {
                    throw new InvalidOperationException("The property " + name + " is read-only.");
                }
                setter(Source, value);
                // Only the written name is raised here; if the setter changes a notifying source,
                // the constructor's handler also raises an empty name, which stands for all
                // properties.
                OnPropertyChanged(name);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region ICustomTypeDescriptor

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var list = new List<PropertyDescriptor>();
            // The facade's own public properties, such as Source, come first, so bindings to them
            // keep working alongside the added names.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(BindingFacade<T>), attributes))
            {
                list.Add(property);
            }
            foreach (var name in _getters.Keys)
            {
                list.Add(new FacadePropertyDescriptor(name, _setters.ContainsKey(name)));
            }
            return new PropertyDescriptorCollection(list.ToArray());
        }

        public AttributeCollection GetAttributes() => AttributeCollection.Empty;

        public string GetClassName() => typeof(BindingFacade<T>).Name;

        public string GetComponentName() => null;

        public TypeConverter GetConverter() => null;

        public EventDescriptor GetDefaultEvent() => null;

        public PropertyDescriptor GetDefaultProperty() => null;

        public object GetEditor(Type editorBaseType) => null;

        public EventDescriptorCollection GetEvents() => EventDescriptorCollection.Empty;

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => EventDescriptorCollection.Empty;

        /// <summary>
        /// Returning the facade makes binding pass it as the component to the descriptors' GetValue
        /// and SetValue.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) => this;

        private sealed class FacadePropertyDescriptor : PropertyDescriptor
        {
            private readonly bool _writable;

            public FacadePropertyDescriptor(string name, bool writable) : base(name, null)
            {
                _writable = writable;
            }

            public override Type ComponentType => typeof(BindingFacade<T>);

            public override bool IsReadOnly => !_writable;

            /// <summary>
            /// Declared as object so binding passes the value through without converting it; the
            /// typed setter's cast then checks the type.
            /// </summary>
            public override Type PropertyType => typeof(object);

            public override bool CanResetValue(object component) => false;

            /// <summary>
            /// Reads and writes go through the indexer, so they share its read-only check and its
            /// change notification.
            /// </summary>
            public override object GetValue(object component) => ((BindingFacade<T>)component)[Name];

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value) => ((BindingFacade<T>)component)[Name] = value;

            public override bool ShouldSerializeValue(object component) => false;
        }

        #endregion
    }
}
