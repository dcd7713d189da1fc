/*
 * Converts PowerShell PSObject values into .NET objects of a requested type, including whole
 * objects built property by property. ConvertTo<T> enters the private ConvertTo, which tries these
 * steps in a fixed order: return the wrapper or its base object as is, produce a string, parse an
 * enum, give up on other value types, call a constructor taking PSObject, or call a parameterless
 * constructor and let CopyTo fill it. CopyTo fills each writable property through GetProperty or
 * GetArray. Those two call each other and ConvertTo again for nested values. Most failures are
 * caught, written to Debug output and reported through a couldConvert or found flag, with the
 * type's default value returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// An extension class that provides helper functions when converting PSObjects to .NET objects
    /// </summary>
    [System.CLSCompliant(false)]
    public static class PSObjectHelper
    {
        /// <summary>
        /// Converts a PSObject to the specified type.
        /// </summary>
        /// <typeparam name="T">The .NET type to convert to</typeparam>
        /// <param name="pso">The PSObject to convert</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Purpose of method is to convert to type")]
        public static T ConvertTo<T>(this PSObject pso)
        {
            // The success flag is thrown away, so a failed conversion is indistinguishable from a
            // real default value: 0 for int, null for a reference type or a Nullable.
            bool c;
            return (T)ConvertTo(pso, typeof(T), out c);
        }

        /// <summary>
        /// False when either side is null, so a null Nullable underlying type from GetNullableType
        /// never matches.
        /// </summary>
        private static bool Is(this object obj, Type type)
        {
            return type != null && obj != null && type.IsAssignableFrom(obj.GetType());
        }

        /// <summary>
        /// Boxed zero-initialised value for value types, for example 0 for int, and null for
        /// reference types.
        /// </summary>
        private static object Default(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }

        private static bool IsEnum(Type t)
        {
            return t != null && t.IsEnum;
        }

        private static bool IsValueType(Type t)
        {
            return t != null && t.IsValueType;
        }

        /// <summary>
        /// Yields the underlying type for Nullable&lt;U&gt;, for example int for int?, and null
        /// otherwise; Is and IsEnum treat that null as no match.
        /// </summary>
        private static Type GetNullableType(Type t)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor, property setter, or object validator could throw")]
        private static object ConvertTo(PSObject pso, Type t, out bool couldConvert)
        {
            // A null input is a failed conversion that yields the type's default value.
            if (pso == null)
            {
                couldConvert = false;
                return Default(t);
            }

            // Try to see if the dest type be represented by some other types.
            var altPropTypes = GetNullableType(t);

            //  - PSObject is destination type
            //  - nullable destination type
            if (pso.Is(t) || pso.Is(altPropTypes))
            {
                // When t is PSObject or one of its base types such as object, the wrapper itself
                // is returned, so converting to object never unwraps.
                couldConvert = true;
                return pso;
            }
            //  - same type as value of PSObject
            //  - nullable type as value of PSObject
            if (pso.BaseObject.Is(t) || pso.BaseObject.Is(altPropTypes))
            {
                // The wrapped value is returned unchanged when it fits t or, for Nullable<U>, fits
                // U; for example, a boxed int satisfies a request for int?.
                couldConvert = true;
                return pso.BaseObject;
            }
            //  - destination type is string
            if (t == typeof(string))
            {
                // Any object converts to string through the PSObject's text form, so this step
                // cannot fail.
                couldConvert = true;
                return pso.ToString();
            }

            //  - if destination type or its nullable form is enum
            // Invoke Parse()
            if (IsEnum(t) || IsEnum(altPropTypes))
            {
                try
                {
                    // The text form is parsed against the enum type, or against the underlying
                    // enum for a nullable enum, so "Red" can become a Color or a Color?.
                    var enumValue = Enum.Parse(altPropTypes ?? t, pso.ToString());
                    couldConvert = true;
                    return enumValue;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Could not convert " + pso + " to " + t.FullName + ":");
                    Debug.WriteLine(e.Message);
                    Debug.WriteLine(e.StackTrace);
                    couldConvert = false;
                    return Default(t);
                }
            }

            //  - if destination type is value type then return since all value types handled above
            //  - if destination type or its nullable form is enum
            if (IsValueType(t) || IsEnum(altPropTypes))
            {
                // Value types that did not match above are not converted: a PSObject wrapping "5"
                // requested as int ends here with couldConvert false and 0, because no numeric
                // parsing is attempted.
                couldConvert = false;
                return Default(t);
            }

            //  - else we take the short road and call the Try constructor with PSObject type
            var cons = t.GetConstructor(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new[] { typeof(PSObject) },
                null);
            // A constructor taking PSObject, public or not, is handed the whole object and takes
            // precedence over property copying.
            if (cons != null)
            {
                try
                {
                    var objectWithValue = cons.Invoke(new object[] { pso });
                    couldConvert = true;
                    return objectWithValue;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Could not convert " + pso + " to " + t.FullName + ":");
                    Debug.WriteLine(e.Message);
                    Debug.WriteLine(e.StackTrace);
                    couldConvert = false;
                    return Default(t);
                }
            }
            else
            {
                // Otherwise the type needs a parameterless constructor (any visibility); the new
                // instance is then filled by CopyTo and optionally checked by Validate.
                cons = t.GetConstructor(
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    Type.EmptyTypes,
                    null);
                if (cons == null)
                {
                    Debug.WriteLine("Could not convert " + pso + " to " + t.FullName + ":");
                    Debug.WriteLine("Does not have a default constructor.");
                    couldConvert = false;
                    return Default(t);
                }
                try
                {
                    var objectWithValue = cons.Invoke(null);

                    // Map all properties
                    CopyTo(pso, t, objectWithValue);

                    // An exception thrown by Validate, or an ambiguous match when Validate is
                    // overloaded, lands in the catch below, so the populated object is discarded
                    // and the default value is returned.
                    var validateMethod = t.GetMethod("Validate", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (validateMethod != null)
                        validateMethod.Invoke(objectWithValue, null);
                    couldConvert = true;
                    return objectWithValue;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Could not convert " + pso + " to " + t.FullName + ":");
                    Debug.WriteLine(e.Message);
                    Debug.WriteLine(e.StackTrace);
                    couldConvert = false;
                    return Default(t);
                }
            }
        }

        private static void CopyTo(PSObject pso, Type t, object o)
        {
            // Walks the public writable properties of t. missng starts with every PSObject
            // property name; each target property name is removed from it, so the names left over
            // at the end are those with no matching target property.
            var writableProperties = t.GetProperties().Where(x => x.CanWrite);
            var missng = pso.Properties.Select(x => x.Name).ToList();
            foreach (var i in writableProperties)
            {
                missng.Remove(i.Name);
                var propInfo = pso.Properties[i.Name];
                if (propInfo == null)
                {
                    Debug.WriteLine("Property was not in PSObject: " + i.Name);
                    continue;
                }
                // GetArray returns object[], which cannot be assigned to a typed property such as
                // int[], so the elements are copied into an array of the element type. trySingle
                // lets a scalar value become a one-element array. A null result with success
                // leaves the property untouched.
                if (i.PropertyType.IsArray)
                {
                    var arrayType = i.PropertyType.GetElementType();
                    bool couldConvert;
                    var array = GetArray(arrayType, pso, propInfo, true, out couldConvert);
                    if (couldConvert)
                    {
                        if (array != null)
                        {
                            var goodArray = Array.CreateInstance(arrayType, array.Length);
                            for (var idx = 0; idx < array.Length; idx++)
                                goodArray.SetValue(array[idx], idx);
                            i.SetValue(o, goodArray, null);
                        }

                        continue;
                    }
                }
                else
                {
                    bool couldConvert;
                    // tryArray lets a collection value feed a scalar property, either as its first
                    // element or, for string, as a comma-joined list.
                    var value = GetProperty(i.PropertyType, pso, propInfo, out couldConvert, true);
                    if (couldConvert)
                    {
                        i.SetValue(o, value, null);
                        continue;
                    }
                }
                // Reached when no conversion succeeded; the property keeps whatever value the
                // constructor gave it.
                Debug.WriteLine("Property cannot be converted: " + i.Name);
            }
            foreach (var mis in missng)
            {
                Debug.WriteLine("Property was not in object: " + mis);
            }
        }

        /// <summary>
        /// Resolves one PSObject property into type t. found is separate from the result because
        /// null is a valid answer for reference and nullable types.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor could throw")]
        private static object GetProperty(Type t, PSObject pso, PSPropertyInfo propInfo, out bool found, bool tryArray)
        {
            object q;

            if (propInfo == null)
            {
                found = false;
                q = null;
            }
            else if (propInfo.Value == null)
            {
                // Only return non-null value if type is nullable
                if (!t.IsValueType || GetNullableType(t) != null)
                {
                    // Null is accepted for reference types and Nullable<U> but rejected for plain
                    // value types: a null int is not found, while a null int? is found as null.
                    found = true;
                    q = propInfo.Value;
                }
                else
                {
                    found = false;
                    q = null;
                }
            }
            else if (t.IsAssignableFrom(propInfo.Value.GetType()))
            {
                // A value already assignable to t is returned without conversion.
                found = true;
                q = propInfo.Value;
            }
            else
            {
                bool hadArray;
                if (tryArray)
                {
                    // GetArray is called with trySingle false, and its own calls back into
                    // GetProperty pass tryArray false, so the two methods cannot recurse into each
                    // other indefinitely. A string target joins all elements, so {"a","b"} gives
                    // "a,b" and an empty array gives "". Other targets take the first element, and
                    // an empty array falls through.
                    var array = GetArray(t, pso, propInfo, false, out hadArray);
                    if (hadArray && array != null && (array.Length > 0 || t == typeof(string)))
                    {
                        found = true;
                        if (t == typeof(string))
                            return String.Join(",", array.Select(x => x.ToString()).ToArray());
                        return array[0];
                    }
                }
                // Array values are skipped here. A scalar value is first run through ConvertTo on
                // a fresh wrapper, with hadArray reused as that call's success flag, and then
                // through a string constructor applied to its text form.
                if (propInfo.Value != null && !propInfo.Value.GetType().IsArray)
                {
                    try
                    {
                        var pv = ConvertTo(new PSObject(propInfo.Value), t, out hadArray);
                        if (hadArray)
                        {
                            found = true;
                            return pv;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (CanConstructFrom<string>(t))
                    {
                        try
                        {
                            var pv = ConstructFrom<string>(t, propInfo.Value.ToString());
                            found = true;
                            return pv;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Every route failed or threw, so the property counts as not found.
                found = false;
                q = null;
            }
            return q;
        }

        /// <summary>
        /// Converts a native array into object[] of values for t. Elements are copied as they are
        /// when the element type fits t. Otherwise each element goes through ConvertTo, stopping at
        /// the first failure. As a last step each element's text is passed to a string constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor could throw")]
        private static object[] ConvertArrayToArray(Type t, Array asArray, Type valueType, out bool found)
        {
            var q = new object[asArray.Length];
            // valueType is the array's runtime type, so its element type is, for example, string
            // for string[].
            if (t.IsAssignableFrom(valueType.GetElementType()))
            {
                for (var idx = 0; idx < asArray.Length; idx++)
                    q[idx] = asArray.GetValue(idx);
                found = true;
                return q;
            }
            try
            {
                bool hadArray = true;
                for (var idx = 0; idx < asArray.Length; idx++)
                {
                    // Any exception in this loop skips to the string route below, which overwrites
                    // the partial results in q.
                    q[idx] = ConvertTo(new PSObject(asArray.GetValue(idx)), t, out hadArray);
                    if (!hadArray)
                        break;
                }
                if (hadArray)
                {
                    found = true;
                    return q;
                }
            }
            catch (Exception)
            {
            }
            if (CanConstructFrom<string>(t))
            {
                try
                {
                    for (var idx = 0; idx < asArray.Length; idx++)
                        q[idx] = ConstructFrom<string>(t, asArray.GetValue(idx).ToString());
                    found = true;
                    return q;
                }
                catch (Exception)
                {
                }
            }
            found = false;
            return null;
        }

        /// <summary>
        /// Reads a scalar through GetProperty without the array attempt and wraps it in an array. A
        /// null value is found but yields a null array. For types built from string, text with
        /// commas is split, so "a,b,c" gives three elements. A single piece, or a failed split,
        /// gives a one-element array holding the unsplit value.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor could throw")]
        private static object[] ConvertSingleToArray(Type t, PSObject pso, PSPropertyInfo propInfo, out bool found)
        {
            bool px;
            var pv = GetProperty(t, pso, propInfo, out px, false);
            if (!px)
            {
                found = false;
                return null;
            }

            found = true;
            if (pv == null)
                return null;
            object[] a;
            if (CanConstructFrom<string>(t))
            {
                var s = pv.ToString();
                var sa = s.Split(',');
                if (sa.Length > 1)
                {
                    try
                    {
                        a = new object[sa.Length];
                        for (var idx = 0; idx < sa.Length; idx++)
                            a[idx] = ConstructFrom<string>(t, sa[idx]);
                        return a;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            a = new object[] { pv };
            return a;
        }

        /// <summary>
        /// Treats a PSObject as an indexable collection through its Count property and get_Item
        /// method. Count must resolve to an int; a missing Count or get_Item, or a negative count,
        /// is not found.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor could throw")]
        private static object[] ConvertPSObjectToArray(Type t, PSObject asPSObject, out bool found)
        {
            bool px;
            var pv = GetProperty(typeof(int), asPSObject, asPSObject.Properties["Count"], out px, false);
            if (!px)
            {
                found = false;
                return null;
            }
            // The cast holds because GetProperty reports int success only for a value that is
            // already an int.
            var count = (int)pv;
            var mi = asPSObject.Methods["get_Item"];
            if (mi == null || count < 0)
            {
                found = false;
                return null;
            }
            var q = new object[count];
            try
            {
                var couldConvertAll = true;
                var canConvertString = CanConstructFrom<string>(t);
                for (int idx = 0; idx < count; idx++)
                {
                    // Each item is fetched by index and used as is when it fits t, else converted
                    // with ConvertTo, else built from its text. An item that can be built none of
                    // these ways stops the loop. An exception, including one from a null item,
                    // reaches the outer catch and fails the whole array.
                    var value = mi.Invoke(new object[] { idx });
                    if (t.IsAssignableFrom(value.GetType()))
                    {
                        q[idx] = value;
                        continue;
                    }
                    try
                    {
                        var v = (value as PSObject) ?? new PSObject(value);
                        bool couldConvert;
                        var nv = ConvertTo(v, t, out couldConvert);
                        if (couldConvert)
                        {
                            q[idx] = nv;
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (canConvertString)
                        q[idx] = ConstructFrom<string>(t, value.ToString());
                    else
                    {
                        couldConvertAll = false;
                        break;
                    }
                }
                if (couldConvertAll)
                {
                    found = true;
                    return q;
                }
            }
            catch (Exception)
            {
            }
            found = false;
            return null;
        }

        /// <summary>
        /// Tries array sources in order: a native array, then a single value when trySingle is set,
        /// then a collection PSObject, then a comma-separated string. A missing property is not
        /// found. A null value is found, with a one-element array holding null only when trySingle
        /// is set and t.IsByRef.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have no control over which exceptions an object constructor could throw")]
        private static object[] GetArray(Type t, PSObject pso, PSPropertyInfo propInfo, bool trySingle, out bool found)
        {
            if (propInfo == null)
            {
                found = false;
                return null;
            }
            if (propInfo.Value == null)
            {
                found = true;
                return trySingle && t.IsByRef ? new object[1] : null;
            }

            // Handle single value of array type
            var pt = propInfo.Value.GetType();
            if (pt.IsArray)
            {
                var q = ConvertArrayToArray(t, propInfo.Value as Array, pt, out found);
                if (found)
                    return q;
            }

            // Handle single value of non-array type or second-chance from previous check
            if (trySingle)
            {
                var q = ConvertSingleToArray(t, pso, propInfo, out found);
                if (found)
                    return q;
            }

            // Handle PSObject with arrays
            var valuePso = propInfo.Value as PSObject;
            if (valuePso != null)
            {
                var q = ConvertPSObjectToArray(t, valuePso, out found);
                if (found)
                    return q;
            }

            // Handle comma-seperated array
            bool has;
            // Last resort: the value's string form is split on commas, so "1,2" gives two elements
            // for a type with a public string constructor; one failing piece rejects the whole
            // string.
            var pv = GetProperty(typeof(string), pso, propInfo, out has, false);
            if (has && pv != null)
            {
                if (CanConstructFrom<string>(t))
                {
                    var sa = ((string)pv).Split(',');
                    var a = new object[sa.Length];
                    try
                    {
                        for (var idx = 0; idx < sa.Length; idx++)
                            a[idx] = ConstructFrom<string>(t, sa[idx]);
                        found = true;
                        return a;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            found = false;
            return null;
        }

        /// <summary>
        /// True when a string itself fits tDest, such as string or object, or when tDest has a
        /// public instance constructor taking exactly one TSource.
        /// </summary>
        private static bool CanConstructFrom<TSource>(Type tDest)
        {
            return tDest.IsAssignableFrom(typeof(TSource)) || tDest.GetConstructor(new[] { typeof(TSource) }) != null;
        }

        /// <summary>
        /// Returns the source unchanged when it already fits, otherwise invokes the single-argument
        /// constructor. Callers check CanConstructFrom first, since ci is null when no such
        /// constructor exists.
        /// </summary>
        private static object ConstructFrom<TSource>(Type tDest, TSource source)
        {
            if (tDest.IsAssignableFrom(typeof(TSource)))
                return source;

            var ci = tDest.GetConstructor(new[] { typeof(TSource) });
            return ci.Invoke(new object[] { source });
        }
    }
}
