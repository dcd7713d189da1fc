/*
 * Names a print server and records when it was last updated. The name is both the constructor
 * input and the text form.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAPrintServer
    {
        #region Constructor(s)

        internal XAPrintServer()
        {
        }


        /// <summary>
        /// Rejects null or empty names. LastUpdateTime stays null until assigned inside the
        /// assembly, which keeps "unknown" apart from any real time.
        /// </summary>
        public XAPrintServer(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ServerName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ServerName { get; internal set; }
        public DateTime? LastUpdateTime { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return ServerName;
        }
        
        #endregion
    }
}
