/*
 * Reads child elements of an XElement by name, falling back to null, zero or an empty sequence
 * when the child is missing, and copies sequences into lists at once.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Obrotro.Streaming.Profiles
{
    internal static class ExtensionMethods
    {
        public static string ElementString(this XElement xe, string name)
        {
            var element = xe.Element(name);
            if (null == element)
            {
                return null;
            }
            return element.Value;
        }

        /// <summary>
        /// Missing or unparsable text both yield 0, so "abc" and an absent element read the same.
        /// </summary>
        public static int ElementInt(this XElement xe, string name)
        {
            var element = xe.Element(name);
            if (null == element)
            {
                return 0;
            }
            int value;
            bool success = int.TryParse(element.Value, out value);
            if (!success)
            {
                return 0;
            }
            return value;
        }

        public static IEnumerable<XElement> SubElements(this XElement xe, string name)
        {
            var element = xe.Element(name);
            if (null == element)
            {
                return new XElement[0];
            }
            return element.Elements();
        }

        /// <summary>
        /// Copying into a list runs a lazy query once, right now.
        /// </summary>
        public static IEnumerable<T> TakeNow<T>(this IEnumerable<T> input)
        {
            return new List<T>(input);
        }
    }
}
