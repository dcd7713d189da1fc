/*
 * Holds a loaded profile in memory: a profile holds apps, each app holds raw icon bytes and
 * file-type associations, and each association holds lists of executables, extensions and MIME
 * types. Every constructor creates its lists empty, and the list setters are private, so the lists
 * are never null and are filled by adding to them.
 */
using System.Collections.Generic;

namespace Obrotro.Common.Commands
{
    internal sealed class RadeProfile
    {
        public RadeProfile()
        {
            this.Apps = new List<RadeProfileApp>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public IList<RadeProfileApp> Apps { get; private set; }
    }

    public sealed class RadeProfileApp
    {
        public RadeProfileApp()
        {
            this.Icons = new List<byte[]>();
            this.FileTypeAssociations = new List<RadeProfileFileTypeAssociation>();
        }

        public string Name { get; set; }

        /// <summary>
        /// DefaultIcon is stored apart from Icons and stays null until it is set.
        /// </summary>
        public byte[] DefaultIcon { get; set; }

        public IList<byte[]> Icons { get; private set; }
        
        public IList<RadeProfileFileTypeAssociation> FileTypeAssociations { get; private set; }
    }

    public sealed class RadeProfileFileTypeAssociation
    {
        public RadeProfileFileTypeAssociation()
        {
            this.Executables = new List<string>();
            this.Extensions = new List<string>();
            this.MimeTypes = new List<string>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public IList<string> Executables { get; private set; }

        public IList<string> Extensions { get; private set; }

        public IList<string> MimeTypes { get; private set; }
    }
}
