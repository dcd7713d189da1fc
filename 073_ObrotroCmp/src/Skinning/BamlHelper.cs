/*
 * Loads a BAML stream into an object tree by calling XamlReader's non-public static LoadBaml
 * method through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Markup;

namespace Obrotro.Cmp.Skinning
{
    internal static class BamlHelper
    {
        private static readonly MethodInfo LoadBamlMethod;

        static BamlHelper()
        {
            Type readerType = typeof(XamlReader);
            LoadBamlMethod = readerType.GetMethod("LoadBaml", BindingFlags.NonPublic | BindingFlags.Static);
        }

        public static TRoot LoadBaml<TRoot>(Stream stream)
        {
            ParserContext pc = new ParserContext();

            // The arguments are the stream, a new ParserContext, null and false. The result is
            // cast to TRoot, which throws InvalidCastException if the types do not match.
            object[] funcParams = new object[] { stream, pc, null, false };

            object newObject = LoadBamlMethod.Invoke(null, funcParams);
            return (TRoot)newObject;
        }
    }
}
