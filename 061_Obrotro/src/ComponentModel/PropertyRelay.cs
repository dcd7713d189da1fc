/*
 * Extension methods on INotifyPropertyChanged that reduce their arguments to a map from source
 * property names to destination property names, plus an optional predicate and converter. Each
 * overload forwards to the next more general one, and all of them end in the last
 * ConnectProperties. That method returns a new PropertyRelayContext to the caller. Whatever the
 * relay actually does is carried out by that context.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Obrotro.ComponentModel
{
    public static class PropertyRelay
    {
        /// <summary>
        /// Maps the source property to the destination property of the same name, with no predicate
        /// or converter.
        /// </summary>
        public static PropertyRelayContext ConnectProperty(this INotifyPropertyChanged source, string propertyName, object destination)
        {
            return ConnectProperty(source, propertyName, destination, propertyName);
        }

        /// <summary>
        /// Same-name mapping that also passes the predicate and converter through unchanged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "That's how Expressions work")]
        public static PropertyRelayContext ConnectProperty(this INotifyPropertyChanged source, string propertyName, object destination, Expression<System.Func<object, bool>> predicate, Expression<System.Func<object, object>> converter)
        {
            return ConnectProperty(source, propertyName, destination, propertyName, predicate, converter);
        }

        /// <summary>
        /// Wraps the single name pair in a one-entry dictionary so it can take the map-based path.
        /// </summary>
        public static PropertyRelayContext ConnectProperty(this INotifyPropertyChanged source, string sourcePropertyName, object destination, string destinationPropertyName)
        {
            return ConnectProperties(
                source, 
                destination, 
                new Dictionary<string, string>
                    {
                        { sourcePropertyName, destinationPropertyName }
                    }
            );
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "That's how Expressions work")]
        public static PropertyRelayContext ConnectProperty(this INotifyPropertyChanged source, string sourcePropertyName, object destination, string destinationPropertyName, Expression<System.Func<object, bool>> predicate, Expression<System.Func<object, object>> converter)
        {
            // Same one-entry map as the overload above, but the predicate and converter are kept.
            return ConnectProperties(
                source, 
                destination, 
                new Dictionary<string, string>
                {
                    { sourcePropertyName, destinationPropertyName }
                },
                predicate,
                converter
            );
        }

        /// <summary>
        /// Passes null for both predicate and converter; this is what every overload without them
        /// ends up doing.
        /// </summary>
        public static PropertyRelayContext ConnectProperties(this INotifyPropertyChanged source, object destination, IDictionary<string, string> propertyMap)
        {
            return ConnectProperties(source, destination, propertyMap, null, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "That's how Expressions work")]
        public static PropertyRelayContext ConnectProperties(this INotifyPropertyChanged source, object destination, IDictionary<string, string> propertyMap, Expression<System.Func<object, bool>> predicate, Expression<System.Func<object, object>> converter)
        {
            // Every overload ends here, and each call creates a new context. Connecting the same
            // pair twice therefore yields two separate contexts.
            return new PropertyRelayContext(source, destination, propertyMap, predicate, converter);
        }
    }
}
