using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data object describing an application's icon.
    /// </summary>
    [DataContract]
    public class XAApplicationIcon : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves IconData null, and EncodedIconData and ToString
        /// then return null.
        /// </summary>
        internal XAApplicationIcon() { }

        /// <summary>
        /// Constructor for base64 encoded string
        /// </summary>
        /// <param name="str">Base64 encoded string.</param>
        public XAApplicationIcon(string str)
        {
            // Both null and empty are refused here. Text that is not valid Base64 makes
            // Convert.FromBase64String throw FormatException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // The decoded bytes are stored, so the text is decoded once and encoded again on every
            // read of EncodedIconData.
            IconData = Convert.FromBase64String(str);
        }

        /// <summary>
        /// Constructor from binary data.
        /// </summary>
        /// <param name="icon">New Icon</param>
        public XAApplicationIcon(byte[] icon)
        {
            // Null is accepted here, unlike in the string constructor, and gives an icon with no
            // data.
            IconData = icon;
        }

        /// <summary>
        /// List of formats suppported by the client
        /// </summary>
        [DataMember]
        public string[] IconFormats { get; internal set; }

        #region Icon Data

        /// <summary>
        /// Internal Icon Data, only accessible through the BASE64 encoded version
        /// </summary>
        [DataMember]
        internal byte[] IconData { get; set; }

        /// <summary>
        /// Exposes the Icon Data as Base64.
        /// </summary>
        [DataMember]
        public string EncodedIconData 
        { 
            // A new Base64 string is built on each read. For example, the three bytes 1, 2, 3 give
            // "AQID".
            get
            { 
                if (IconData == null)
                {
                    return null;
                }
                return Convert.ToBase64String(IconData);
            }
            // A null value clears the data. Any other value must be valid Base64 or
            // FormatException is thrown.
            internal set { IconData = value == null ? null : Convert.FromBase64String(value); }
        }

        #endregion

        /// <summary>
        /// Browser Name
        /// </summary>
        [DataMember]
        public string BrowserName { get; internal set; }

        /// <summary>
        /// Text Form of the data.
        /// </summary>
        /// <returns>Text Form.</returns>
        public override string ToString()
        {
            // Null when IconData is null.
            return EncodedIconData;
        }
    }
}
