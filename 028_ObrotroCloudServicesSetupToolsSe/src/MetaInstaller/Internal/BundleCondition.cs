/*
 * Builds condition records from root child elements whose local name starts with "CtxCondition".
 * Each record holds an Id, a condition expression and a message. A message starting with "#loc."
 * is replaced by the engine string variable of that name when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal
{
    /// <summary>
    /// Data class for the CtxCondition* wix elemnts
    /// </summary>
    public sealed class BundleCondition
    {
        public string Id { get; private set; }

        public string Condition { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// The query is deferred: elements are parsed, and missing attributes throw, only on
        /// enumeration. The name test ignores the XML namespace, unlike the other loaders.
        /// </summary>
        internal static IEnumerable<BundleCondition> Load(BootstrapperApplication bootstrapper, XElement rootElement)
        {
            return from x in rootElement.Elements()
                   where x.Name.LocalName.StartsWith("CtxCondition", StringComparison.Ordinal)
                   select new BundleCondition(bootstrapper, x);
        }

        private BundleCondition(BootstrapperApplication bootstrapper, XElement element)
        {
            this.Id = XmlHelper.GetAttributeValue(element, "Id");
            this.Condition = XmlHelper.GetAttributeValue(element, "Condition");
            string attributeValue = XmlHelper.GetAttributeValue(element, "Message");
            // Id, Condition and Message are all required; an unresolved "#loc." message is kept
            // verbatim, e.g. "#loc.Missing" stays as that text.
            this.Message = (attributeValue.StartsWith("#loc.", StringComparison.Ordinal) && bootstrapper.Engine.StringVariables.Contains(attributeValue)) ? bootstrapper.Engine.StringVariables[attributeValue] : attributeValue;
        }
    }
}
