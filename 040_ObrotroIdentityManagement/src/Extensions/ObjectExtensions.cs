using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Extensions
{
    /// <summary>
    /// Helpers for dumping and comparing objects.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns this object as a serialized JSON string.
        /// May throw exceptions if conversion fails, or if called on an object containing circular references.
        /// </summary>
        /// <param name="model"></param>
        public static string AsString(this object model)
        {
            // The marker text keeps log output readable instead of printing an empty string.
            if (model == null) return "<null>";

            // return JSON dump.
            return JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// Returns true if public properties on both objects are equal, or if both objects are null.
        /// Returns false if the first different property name in differentProperty.
        /// The exclude is a case insensitive comma separated property names to exclude. For complex properties, and we only supports
        /// the first level property. For example, A.B.C=value, only property name A is supported.
        /// </summary>
        /// <param name="model1"></param>
        /// <param name="model2"></param>
        /// <param name="differentProperty">out parameter to identify the different property</param>
        /// <param name="exclude"></param>
        public static bool ComparePublicProperties(Object model1,
            Object model2,
            out string differentProperty,
            string[] exclude = null)
        {
            // Empty means no difference was found or the objects are equal.
            differentProperty = string.Empty;

            // This is reference equality, so it also returns true for the same instance, not only
            // when both are null.
            if (model1 == model2) return true; //both objects are null

            if (model1 == null || model2 == null) return false;

            Type type = model1.GetType();
            Type type2 = model2.GetType();

            // Comparing objects of different runtime types is rejected rather than reported as
            // unequal.
            if (type != type2)
            {
                throw new InvalidOperationException($"Unable to compare the public properties of two different types, while trying to compare '{type.Name}' to '{type2.Name}'.");
            }

            // The dictionary uses the default comparer, so exclusion is case-sensitive despite the
            // summary. Duplicate names in the exclude list throw in ToDictionary.
            var excludeProperties = exclude?.ToDictionary(x => x, x => false) ?? new Dictionary<string, bool>();
            foreach (System.Reflection.PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (excludeProperties.ContainsKey(prop.Name))
                {
                    continue;
                }

                object value1 = prop.GetValue(model1);
                object value2 = prop.GetValue(model2);

                // This compares references; boxed value types are always different objects, so
                // they fall through to the typed comparison below.
                if (value1 != value2)
                {
                    if (value1 == null || value2 == null)
                    {
                        differentProperty = prop.Name;
                        return false; // one object is null and the other is not, the object are different.
                    }

                    // Simple values are compared as text ignoring case, so "ABC" and "abc" count
                    // as equal.
                    Type simpleType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    if (prop.PropertyType == typeof(string) || prop.PropertyType == typeof(Uri) || simpleType.IsEnum || simpleType.IsPrimitive)
                    {
                        if (!String.Equals(value1.ToString(), value2.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            differentProperty = prop.Name;
                            return false;
                        }
                    }
                    else if (value1 is decimal || value1 is Guid || value1 is DateTime || value1 is DateTimeOffset)
                    {
                        if (!value1.Equals(value2))
                        {
                            differentProperty = prop.Name;
                            return false;
                        }
                    }
                    else if (value1 is IList)
                    {
                        var list1 = (value1 as IList);
                        var list2 = (value2 as IList);

                        // value2 is assumed to also be an IList because both objects have the same
                        // declared property type.
                        if (list1.Count != list2.Count)
                        {
                            differentProperty = prop.Name;
                            return false;
                        }

                        for (var i = 0; i < list1.Count; i++)
                        {
                            var item1 = list1[i];
                            var item2 = list2[i];

                            // Only the type of item1 is checked; other items are compared
                            // recursively by property. Exclusions are not passed to nested calls.
                            if (item1 is string || item1 is Uri)
                            {
                                if (!string.Equals(item1.ToString(), item2.ToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    // Example path: "Items[2]".
                                    differentProperty = string.Format("{0}[{1}]", prop.Name, i);
                                    return false;
                                }
                            }
                            else if (!ComparePublicProperties(item1, item2, out differentProperty))
                            {
                                // Example path: "Items[2].Name".
                                differentProperty = string.Format("{0}[{1}].{2}", prop.Name, i, differentProperty);
                                return false;
                            }
                        }
                    }
                    else if (value1 is IDictionary)
                    {
                        IDictionary list1 = (value1 as IDictionary);
                        IDictionary list2 = (value2 as IDictionary);

                        // we only check the key-value pair serialized string, not the actual value objects themselves
                        // this is to prevent circular references
                        var serialized1 = JsonConvert.SerializeObject(list1);
                        // Key order affects the JSON, so dictionaries with the same entries but a
                        // different insertion order can compare unequal.
                        var serialized2 = JsonConvert.SerializeObject(list2);

                        if (serialized1 != serialized2)
                        {
                            differentProperty = prop.Name;
                            return false;
                        }
                    }
                    else if (!ComparePublicProperties(value1, value2, out differentProperty))
                    {
                        // Nested objects recurse without any cycle guard; a self-referencing graph
                        // would overflow the stack. Example path: "A.B".
                        differentProperty = prop.Name + "." + differentProperty;
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
