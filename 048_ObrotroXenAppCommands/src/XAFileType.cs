/*
 * Describes a file type association as a serializable record. It holds a name, which the public
 * constructor sets and ToString returns, plus an id, a description and lists of extensions, MIME
 * types and executables. Both constructors leave the lists null.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public class XAFileType : XAObject
    {
        #region Constructors
        internal XAFileType()
        {
        }

        /// <summary>
        /// Null or empty names throw ArgumentNullException; any other string, including one with
        /// spaces, is stored unchanged.
        /// </summary>
        public XAFileType(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.FileTypeName = str;
        }
        #endregion
        [DataMemberAttribute]
        public string FileTypeName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string FileTypeId
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string Description
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string[] Extensions
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string[] MimeTypes
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string[] Executables
        {
            get;
            internal set;
        }
        #region Overrides
        /// <summary>
        /// Gives back the name the string constructor stored, so an instance prints as the text it
        /// was built from.
        /// </summary>
        public override string ToString()
        {
            return this.FileTypeName;
        }
        #endregion
    }
}
