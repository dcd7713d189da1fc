using System;
using System.Collections;
using System.Collections.Generic;
using Obrotro.CloudServices.Security;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

namespace Obrotro.CloudServices.ServiceRuntime.Strings
{
    /// <summary>
    /// This class provides extensions to the Object type.
    /// </summary>
    public static class ObjectExtensions  
    {
        /// <summary>
        /// Provide a string representation of the object.
        /// </summary>
        /// <param name="model">The object to print out.</param>
        /// <returns>Return a string of the object value.</returns>
        public static string AsString(this object model)
        {
            // Serializes everything, including credentials. Use AsSafeString for logging.
            return model == null ? "<null>" : JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// Provide a safe string representation of the object. Removes/Warns of known sensitive data like Credentials.
        /// </summary>
        public static string AsSafeString(this object model)
        {
            if (model == null)
                return "<null>";
            var modelType = model.GetType();
            // Primitives and strings are checked as a whole value and replaced entirely when they
            // look secret.
            if (modelType.IsPrimitive || modelType == typeof(string))
                return Scrubber.IsSecret(model.ToString()) ? "<scrubbed>" : model.ToString();

            // Only top-level public instance properties are listed, and they are filtered by
            // property name. Values are printed through their ToString, so nested objects are not
            // scrubbed.
            return string.Join(", ",
                modelType
                    .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.GetIndexParameters().Length == 0 && !Scrubber.IsSecret(p.Name))
                    .Select(p => $"{p.Name}: {p.GetValue(model)}"));
        }

        /// <summary>
        /// Compare the public properties of two instances of the same type. 
        /// Additional properties can be excluded using the exclude parameter. 
        /// This method prevents one type from being compared to another, the instance types must be identical.
        /// </summary>
        /// <param name="model1">The source object to compare.</param>
        /// <param name="model2">The target object to compare.</param>
        /// <param name="differentProperty">The name of the first property found to be different, often but not always where the comparison stopped.</param>
        /// <param name="exclude">Names of properties to exclude.</param>
        /// <returns>True if the the models are identical, false if they are different.</returns>
        /// <remarks>This is not an exhaustive comparison, but will-suffice for most cases where comparing Templates, Offers, and Products.</remarks>
        /// <example>
        /// PublishedOfferPlan target;
        /// PublishedOfferPlan source;
        /// 
        /// var ps = source.GetType().GetProperties();
        /// var pt = target.GetType().GetProperties();
        /// 
        /// foreach (var property in ps)
        /// {
        ///     var sourcePropertyValue = property.GetValue(source);
        ///     var targetPropertyValue = pt.Where(p => p.Name == property.Name).Single().GetValue(target);
        ///     if (targetPropertyValue == null && sourcePropertyValue == null)
        ///         continue;
        ///     if (targetPropertyValue.ToString() != sourcePropertyValue.ToString())
        ///         source.State = CatalogState.Modified;
        /// }
        /// </example>
        public static bool ComparePublicProperties(object model1, object model2, out string differentProperty, string[] exclude = null)
        {
            differentProperty = string.Empty;

            // This is reference equality, which also makes two nulls equal.
            if (model1 == model2)
                return true;

            if (model1 == null || model2 == null)
                return false;

            var model1Type = model1.GetType();
            var model2Type = model2.GetType();

            // Only identical runtime types are compared. A derived type against its base type
            // throws.
            if (model1Type != model2Type)
            {
                throw new InvalidOperationException("Unable to compare the public properties of two different types, while trying to compare '" + model1Type.Name + "' to '" + model2Type.Name + "'." );
            }

            // ToDictionary throws if exclude holds a duplicate name. Names match case-sensitively.
            var excludedProperties = exclude?.ToDictionary(x => x, x => false) ?? new Dictionary<string, bool>();

            var properties = model1Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var property in properties)
            {
                if (excludedProperties.ContainsKey(property.Name))
                    continue;

                object model1Value = property.GetValue(model1);
                object model2Value = property.GetValue(model2);

                // This is reference equality on boxed values, so equal value types fall through to
                // the textual comparison below.
                if (model1Value == model2Value)
                    continue;

                if (model1Value == null || model2Value == null)
                {
                    differentProperty = property.Name;
                    return false;
                }

                // Simple types are compared by their ToString text, ignoring case. So "ABC" equals
                // "abc", and two DateTimes equal to the second but differing in milliseconds can
                // compare equal.
                var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (propertyType == typeof(string) || propertyType == typeof(Uri) || propertyType == typeof(DateTime) || propertyType == typeof(Guid) || propertyType == typeof(decimal) || propertyType.IsEnum || propertyType.IsPrimitive)
                {
                    if (!string.Equals(model1Value.ToString(), model2Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        differentProperty = property.Name;
                        return false;
                    }

                    continue;
                }

                // The two objects implement IList so unroll this list and compare the list items to each other.
                var list1 = model1Value as IList;
                if (list1 != null)
                {
                    var list2 = model2Value as IList;
                    // The types are identical, but list2 is still only assumed to be an IList.
                    if (list1.Count != list2.Count)
                    {
                        differentProperty = property.Name;
                        return false;
                    }
                    for (var i = 0; i < list1.Count; i++)
                    {
                        var item1 = list1[i];
                        var item2 = list2[i];

                        if (item1 is string || item1 is Uri)
                        {
                            if (!string.Equals(item1.ToString(), item2.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                differentProperty = $"{property.Name}[{i}]";
                                return false;
                            }

                            continue;
                        }

                        // Nested items get the same exclusions, and the failing path is prefixed,
                        // for example "Items[2].Name".
                        if (!ComparePublicProperties(item1, item2, out differentProperty, exclude))
                        {
                            differentProperty = $"{property.Name}[{i}].{differentProperty}";
                            return false;
                        }
                    }

                    continue;
                }

                // The two objects implement IDictionary so unroll this dictionary and compare the dictionary items to each other.
                var dict1 = model1Value as IDictionary;
                if (dict1 != null)
                {
                    var dict2 = model2Value as IDictionary;
                    // Dictionaries are compared by their serialized JSON, so equal contents in a
                    // different key order count as different.
                    var json1 = JsonConvert.SerializeObject(dict1);
                    var json2 = JsonConvert.SerializeObject(dict2);

                    if (json1 != json2)
                    {
                        differentProperty = property.Name;
                        return false;
                    }

                    continue;
                }

                // Recursively compare the components of this object.
                if (!ComparePublicProperties(model1Value, model2Value, out differentProperty))
                {
                    differentProperty = property.Name + "." + differentProperty;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as ComparePublicProperties, but this collects every differing path instead of
        /// stopping at the first. A single null argument throws here instead of returning false.
        /// </summary>
        public static string[] FindDifferences(object model1, object model2, string[] exclude = null)
        {
            var differences = new List<string>();

            if (model1 == model2)
                return Enumerable.Empty<string>().ToArray();

            if (model1 == null)
                throw new ArgumentNullException(nameof(model1));

            if (model2 == null)
                throw new ArgumentNullException(nameof(model2));

            var model1Type = model1.GetType();
            var model2Type = model2.GetType();

            if (model1Type != model2Type)
                throw new InvalidOperationException($"Unable to compare the public properties of two different types, while trying to compare '{model1Type.Name}' to '{model2Type.Name}'.");

            var excludedProperties = exclude?.ToDictionary(x => x, x => false) ?? new Dictionary<string, bool>();
            var properties = model1Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var property in properties)
            {
                if (excludedProperties.ContainsKey(property.Name))
                    continue;

                object model1Value = property.GetValue(model1);
                object model2Value = property.GetValue(model2);

                if (model1Value == model2Value)
                    continue;

                if (model1Value == null || model2Value == null)
                {
                    differences.Add(property.Name);
                    continue;
                }

                var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (propertyType == typeof(string) || propertyType == typeof(Uri) || propertyType == typeof(DateTime) || propertyType == typeof(Guid) || propertyType == typeof(decimal) || propertyType.IsEnum || propertyType.IsPrimitive)
                {
                    if (!string.Equals(model1Value.ToString(), model2Value.ToString(), StringComparison.OrdinalIgnoreCase))
                        differences.Add(property.Name);
                    continue;
                }

                if (model1Value is IList list1)
                {
                    var list2 = model2Value as IList;
                    if (list1.Count != list2.Count)
                        differences.Add(property.Name);
                    else
                        for (var i = 0; i < list1.Count; i++)
                        {
                            var item1 = list1[i];
                            var item2 = list2[i];

                            if (item1 is string || item1 is Uri)
                            {
                                if (!string.Equals(item1.ToString(), item2.ToString(), StringComparison.OrdinalIgnoreCase))
                                    differences.Add($"{property.Name}[{i}]");
                            }
                            else
                            {
                                // Exclusions apply at every depth here, including nested objects,
                                // unlike ComparePublicProperties.
                                var diffs = FindDifferences(item1, item2, exclude);
                                differences.AddRange(diffs.Select(name => $"{property.Name}[{i}].{name}"));
                            }
                        }
                    continue;
                }
                
                if (model1Value is IDictionary dict1)
                {
                    var dict2 = model2Value as IDictionary;
                    var json1 = JsonConvert.SerializeObject(dict1);
                    var json2 = JsonConvert.SerializeObject(dict2);

                    if (json1 != json2)
                        differences.Add(property.Name);

                    continue;
                }

                var diffsec = FindDifferences(model1Value, model2Value, exclude);
                if (diffsec.Any()) differences.AddRange(diffsec.Select(name => property.Name + "." + name));
            }

            return differences.ToArray();
        }
    }
}
