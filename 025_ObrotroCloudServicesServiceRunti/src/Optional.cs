using System;
using System.Linq;
using System.Reflection;

namespace Obrotro.CloudServices
{
    /// <summary>
    /// A value that may or may not have been set. Unlike a nullable, it can hold null or a
    /// reference type, and "not set" is told apart from "set to default".
    /// </summary>
    public struct Optional<T>
    {
        private readonly T _value;

        public Optional(T value)
        {
            _value = value;
            HasValue = true;
        }

        public bool HasValue { get; }

        public T Value
        {
            get
            {
                if (!HasValue)
                {
                    throw new InvalidOperationException("Optional value is not set.");
                }

                return _value;
            }
        }

        public T GetValueOrDefault() => _value;

        public T GetValueOrDefault(T defaultValue) => HasValue ? _value : defaultValue;

        public static implicit operator Optional<T>(T value) => new Optional<T>(value);

        public override string ToString() => HasValue ? Convert.ToString(_value) : string.Empty;
    }

    public static class Optional
    {
        /// <summary>
        /// Merges two settings objects made of <see cref="Optional{T}"/> properties: each property
        /// set in <paramref name="overrides"/> replaces the one in <paramref name="defaults"/>.
        /// </summary>
        public static T Merge<T>(T defaults, T overrides) where T : struct
        {
            object result = defaults;
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.PropertyType.IsGenericType
                            && p.PropertyType.GetGenericTypeDefinition() == typeof(Optional<>)))
            {
                var value = property.GetValue(overrides);
                var hasValue = (bool)property.PropertyType.GetProperty(nameof(Optional<object>.HasValue)).GetValue(value);
                if (hasValue)
                {
                    property.SetValue(result, value);
                }
            }

            return (T)result;
        }
    }
}
