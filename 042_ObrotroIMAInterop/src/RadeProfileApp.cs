/*
 * Describes one application of a profile: its name, a default icon, further icons as raw bytes,
 * and its file type associations. The constructor creates both lists empty, so they are not null
 * after construction, and their private setters leave callers adding to them.
 */
using System.Collections.Generic;

namespace Obrotro.IMA.Interop
{
    public sealed class RadeProfileApp
    {
        public RadeProfileApp()
        {
            Icons = new List<byte[]>();
            FileTypeAssociations = new List<RadeProfileFileTypeAssociation>();
        }
        
        public string Name
        {
            get;
            set;
        }

        public byte[] DefaultIcon
        {
            get;
            set;
        }

        public IList<byte[]> Icons
        {
            get;
            private set;
        }

        public IList<RadeProfileFileTypeAssociation> FileTypeAssociations
        {
            get;
            private set;
        }
    }
}
