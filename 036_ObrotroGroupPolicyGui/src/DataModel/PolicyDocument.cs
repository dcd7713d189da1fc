/*
 * Turns filter sets into a PolicyDocument root holding one FilterSet element per set, each with
 * Setting and Filter child elements, and reads them back, as text XML or as binary XML. Write and
 * WriteFilterSet produce the elements; Read parses the stream with ReadFilterSetElements, fills a
 * new FilterSet of the scope through ReadFilterSet and adds it to the scope. Callers that build
 * their own filter sets can call ReadFilterSetElements and ReadFilterSet directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// Reads and writes a policy document: the filter sets with their configured settings and filter elements, as XML,
    /// or as the same XML in binary XML form when the host does not ask for XML.
    /// </summary>
    internal static class PolicyDocument
    {
        public static void Write(Stream stream, bool useXml, Phase phase, IEnumerable<FilterSetBase> filterSets)
        {
            // CloseOutput is false so the caller's stream stays open after the writer is disposed;
            // these settings apply only to the text writer, and the binary writer's last argument
            // also leaves the stream open.
            var settings = new XmlWriterSettings { Indent = true, CloseOutput = false };
            using (var writer = useXml ? XmlWriter.Create(stream, settings) : XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, false))
            {
                writer.WriteStartElement("PolicyDocument");
                writer.WriteAttributeString("phase", phase.ToString());
                foreach (var filterSet in filterSets)
                {
                    WriteFilterSet(writer, filterSet);
                }
                writer.WriteEndElement();
            }
        }

        internal static void WriteFilterSet(XmlWriter writer, FilterSetBase filterSet)
        {
            writer.WriteStartElement("FilterSet");
            writer.WriteAttributeString("name", filterSet.Name);
            // LocalizedName falls back to Name, so the attribute appears only for a real localized
            // name; ReadFilterSet sets it only when present, which keeps that fallback after a
            // round trip.
            if (filterSet.LocalizedName != filterSet.Name)
            {
                writer.WriteAttributeString("localizedName", filterSet.LocalizedName);
            }
            writer.WriteAttributeString("description", filterSet.Description ?? string.Empty);
            writer.WriteAttributeString("phase", filterSet.Phase.ToString());
            writer.WriteAttributeString("unfiltered", filterSet.IsUnfiltered ? "true" : "false");
            // Only configured settings are written, so settings left at their new-instance state
            // vanish from the document.
            foreach (var setting in filterSet.Settings.Values.Where(s => s.Configured))
            {
                writer.WriteStartElement("Setting");
                writer.WriteAttributeString("name", setting.Definition.Name);
                writer.WriteAttributeString("state", setting.State.ToString());
                // A null value is written as an empty string and reads back as an empty string,
                // not null.
                writer.WriteAttributeString("value", setting.DataObject.Value ?? string.Empty);
                writer.WriteEndElement();
            }
            foreach (var node in filterSet.Filters)
            {
                // Throws InvalidCastException for any filter that is not an EvidenceFilter.
                var filter = (EvidenceFilter)node.Filter;
                writer.WriteStartElement("Filter");
                writer.WriteAttributeString("evidence", filter.Evidence);
                writer.WriteAttributeString("name", filter.Name);
                writer.WriteAttributeString("mode", filter.Mode.ToString());
                writer.WriteAttributeString("enabled", filter.Enabled ? "true" : "false");
                writer.WriteAttributeString("value", filter.Value ?? string.Empty);
                writer.WriteAttributeString("comment", filter.Comment ?? string.Empty);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public static void Read(Stream stream, bool useXml, Scope scope)
        {
            foreach (var element in ReadFilterSetElements(stream, useXml))
            {
                // The set joins the scope through Scope.Add, not Commit, so Scope.CheckName never
                // runs and duplicate names in the document are kept.
                var filterSet = scope.CreateFilterSet();
                ReadFilterSet(element, filterSet);
                scope.Add(filterSet);
            }
        }

        internal static IEnumerable<XmlElement> ReadFilterSetElements(Stream stream, bool useXml)
        {
            var document = new XmlDocument();
            using (var reader = useXml
                ? XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false, DtdProcessing = DtdProcessing.Prohibit })
                : XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                // Loads the whole stream into memory; with DtdProcessing.Prohibit, text XML
                // holding a DTD throws.
                document.Load(reader);
            }
            if (document.DocumentElement == null || document.DocumentElement.Name != "PolicyDocument")
            {
                throw new InvalidDataException("The stream holds no policy document.");
            }
            // Only direct children named exactly FilterSet count; other elements are skipped, and
            // the root's phase attribute is not read here.
            return document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "FilterSet").ToList();
        }

        internal static void ReadFilterSet(XmlElement element, FilterSetBase filterSet)
        {
            // A missing name attribute gives an empty string, and the Name setter then throws
            // ArgumentException, as it does for names containing \ / < > or ".
            filterSet.Name = element.GetAttribute("name");
            if (element.HasAttribute("localizedName"))
            {
                filterSet.LocalizedName = element.GetAttribute("localizedName");
            }
            filterSet.Description = element.GetAttribute("description");
            // Anything other than exactly "true", including "True" or a missing attribute, reads
            // as false.
            filterSet.IsUnfiltered = element.GetAttribute("unfiltered") == "true";
            foreach (var setting in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Setting"))
            {
                // Unknown setting names get a definition on first use; Enum.Parse throws on a
                // state text that names no State member.
                filterSet.GetOrAddSetting(setting.GetAttribute("name"))
                    .Load((State)Enum.Parse(typeof(State), setting.GetAttribute("state")), setting.GetAttribute("value"));
            }
            foreach (var filterElement in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Filter"))
            {
                var definition = FilterDefinition.ForEvidence(filterElement.GetAttribute("evidence"));
                if (definition == null)
                {
                    throw new InvalidDataException("Unknown filter evidence " + filterElement.GetAttribute("evidence") + ".");
                }
                var filter = (EvidenceFilter)definition.CreateFilter();
                filter.Name = filterElement.GetAttribute("name");
                filter.Mode = (Mode)Enum.Parse(typeof(Mode), filterElement.GetAttribute("mode"));
                filter.Enabled = filterElement.GetAttribute("enabled") == "true";
                filter.Value = filterElement.GetAttribute("value");
                filter.Comment = filterElement.GetAttribute("comment");
                // Insert skips the singleton and unique-name checks of FilterNodeCollection.Add,
                // so the document's filter elements are taken exactly as stored, and each
                // insertion is recorded in the open transaction.
                filterSet.Filters.Insert(filterSet.Filters.Count, new FilterNode(filter, definition));
            }
        }
    }
}
