/*
 * Binds a browser name to a server name as "browser:server". The command line and working
 * directory are not part of the text and are set only inside the assembly.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class XAApplicationServerBinding
    {
        #region Constructor(s)

        internal XAApplicationServerBinding()
        {
        }


        /// <summary>
        /// Exactly two non-empty pieces are required after splitting on ':'. So "app:srv" sets both
        /// names, while "app" or "a:b:c" throws ArgumentException. Unlike the other pair types,
        /// there is no number to parse here.
        /// </summary>
        public XAApplicationServerBinding(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            var pieces = str.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length != 2)
            {
                throw new ArgumentException(Data.LocalizedStrings.InvalidStringRepresentation, "str");
            }

            BrowserName = pieces[0];
            ServerName = pieces[1];
        }
        #endregion

        #region Public Instance Properties

        public string BrowserName { get; internal set; }
        public string ServerName { get; internal set; }
        public string CommandLineExecutable { get; internal set; }
        public string WorkingDirectory { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Formats with the invariant culture. Both parts are strings, so the culture choice does
        /// not change the output.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", BrowserName, ServerName);
        }
        
        #endregion
    }
}
