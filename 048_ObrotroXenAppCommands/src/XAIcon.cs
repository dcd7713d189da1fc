/*
 * Carries icon bytes together with their format names. The constructor takes Base64 text, and
 * EncodedIconData turns the bytes back into Base64.
 */
using System;
using System.Linq;

namespace Obrotro.XenApp.Commands
{
    public class XAIcon
    {
        #region Constructor(s)

        internal XAIcon()
        {
        }


        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that is not valid Base64.
        /// IconFormats stays null.
        /// </summary>
        public XAIcon(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            IconData = Convert.FromBase64String(str);
        }
        #endregion

        #region Public Instance Properties

        public string[] IconFormats{ get; internal set; }
        public byte[] IconData { get; internal set; }

        /// <summary>
        /// Encoded anew on each read. Convert.ToBase64String throws when IconData is null, as it is
        /// after the internal constructor.
        /// </summary>
        public string EncodedIconData
        {
            get
            {
                return Convert.ToBase64String(IconData);
            }
        }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Null formats give null rather than an empty string, and ["ico","png"] gives "ico,png".
        /// </summary>
        public override string ToString()
        {
            if (IconFormats == null)
            {
                return null;
            }

            return string.Join(",", IconFormats.ToArray());
        }
        
        #endregion
    }
}
