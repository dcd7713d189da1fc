/*
 * Describes one file type association of an application: a name, a description, and lists of
 * executables, extensions and MIME types. The constructor creates all three lists empty, and their
 * private setters mean they are filled by adding items rather than by assignment.
 */
using System.Collections.Generic;

namespace Obrotro.IMA.Interop
{
    public sealed class RadeProfileFileTypeAssociation
    {
        public RadeProfileFileTypeAssociation()
        {
            Executables = new List<string>();
            Extensions = new List<string>();
            MimeTypes = new List<string>();
        }
        
        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public IList<string> Executables
        {
            get;
            private set;
        }

        public IList<string> Extensions
        {
            get;
            private set;
        }

        public IList<string> MimeTypes
        {
            get;
            private set;
        }
    }
}
