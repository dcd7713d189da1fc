/*
 * Ties a server name to an integer count, using "server:count" text in both directions. This lets
 * a range list its servers as short strings.
 */
using System;
using System.Globalization;

namespace Obrotro.XenApp.Commands
{
    public class VirtualIPRangeServer
    {
        #region Constructor(s)

        internal VirtualIPRangeServer()
        {
        }


        /// <summary>
        /// For "srv1:4", ServerName is "srv1" and Count is 4. Empty pieces are dropped first, so
        /// "srv1::4" also parses. Three or more pieces throw ArgumentException, and a count that is
        /// not an integer makes int.Parse throw.
        /// </summary>
        public VirtualIPRangeServer(string str)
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

            ServerName = pieces[0];
            Count = int.Parse(pieces[1], CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Public Instance Properties

        public string ServerName { get; internal set; }
        public int Count { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Concatenation yields the same "name:count" text the constructor accepts, as long as the
        /// name has no ':'.
        /// </summary>
        public override string ToString()
        {
            return ServerName + ":" + Count.ToString(CultureInfo.CurrentUICulture);
        }
        
        #endregion
    }
}
