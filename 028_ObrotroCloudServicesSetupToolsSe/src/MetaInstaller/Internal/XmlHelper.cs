/*
 * Reads an XML attribute value and returns the supplied default when the attribute is absent. When
 * it is absent and no default is given, it throws InvalidOperationException.
 */
using System;
using System.Xml.Linq;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal
{
    internal static class XmlHelper
    {
        public static string GetAttributeValue(XElement element, string name, string defaultValue = null)
        {
            XAttribute xAttribute = element.Attribute(name);
            if (xAttribute != null)
            {
                return xAttribute.Value;
            }
            return defaultValue ?? throw new InvalidOperationException();
        }
    }
}
