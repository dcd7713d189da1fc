using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obrotro.Streaming.Profiles
{
    // ReSharper disable MemberCanBePrivate.Global
    /// <summary>
    /// Describes a file type handled by an app
    /// </summary>
    public class FileType
    {
        /// <summary>
        /// The name of the file type
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The description of the file type
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The extensions associated with the file type
        /// </summary>
        public IEnumerable<string> Extensions { get { return _extensions; } }

        /// <summary>
        /// The executables associated with the file type
        /// </summary>
        public IEnumerable<string> Executables { get { return _executables; } }

        /// <summary>
        /// The MIME types associated with the file type
        /// </summary>
        public IEnumerable<string> MimeTypes { get { return _mimeTypes; } }

        private readonly IEnumerable<string> _extensions;
        private readonly IEnumerable<string> _executables;
        private readonly IEnumerable<string> _mimeTypes;

        /// <summary>
        /// Only children whose name matches child, ignoring case, are kept; other children are
        /// silently dropped. A missing parent gives an empty list.
        /// </summary>
        private static IEnumerable<string> ReadArray(XElement xnode, string parent, string child)
        {
            var list = xnode.SubElements(parent)
                .Where(xe => string.Equals(xe.Name.LocalName, child, StringComparison.OrdinalIgnoreCase))
                .Select(xe => xe.Value);
            return new List<string>(list);
        }

        /// <summary>
        /// Missing Name or Description elements leave those properties null; nothing here is
        /// required.
        /// </summary>
        internal FileType(XElement xnode)
        {
            Name = xnode.ElementString("Name");
            Description = xnode.ElementString("Description");
            _extensions = ReadArray(xnode, "Extensions", "Extension");
            _mimeTypes = ReadArray(xnode, "MimeTypes", "MimeType");
            _executables = ReadArray(xnode, "Executables", "Executable");
        }
    }
}
