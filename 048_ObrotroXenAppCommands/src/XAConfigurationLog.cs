using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing the Administration Logging Options in XenApp
    /// </summary>
    [DataContract]
    public class XAConfigurationLog : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves every setting null, so an unset value can be told
        /// apart from false.
        /// </summary>
        internal XAConfigurationLog() {}

        /// <summary>
        /// Constructor for the XAConfigrationLog object.
        /// </summary>
        /// <param name="s">Connection String</param>
        public XAConfigurationLog(string s)
        {
            // The connection string is not checked, so null or empty is kept as given and comes
            // back unchanged from ToString.
            ConnectionString = s;
        }

        /// <summary>
        /// Whether Administration Logging is enabled
        /// </summary>
        [DataMember]
        public bool? LoggingEnabled { get; internal set; }

        /// <summary>
        /// Whether to allow changes when the database isn't connected
        /// </summary>
        [DataMember]
        public bool? ChangesWhileDisconnectedAllowed { get; internal set; }

        /// <summary>
        /// Whether you need to enter credentials to clear the database
        /// </summary>
        [DataMember]
        public bool? CredentialsOnClearLogRequired { get; internal set; }

        /// <summary>
        /// DatabaseType
        /// </summary>
        [DataMember]
        public DatabaseType? DatabaseType { get; internal set; }

        /// <summary>
        /// AuthenticationMode
        /// </summary>
        [DataMember]
        public AuthenticationMode? AuthenticationMode { get; internal set; }

        /// <summary>
        /// Connection String
        /// </summary>
        [DataMember]
        public string ConnectionString { get; internal set; }

        /// <summary>
        /// UserName
        /// </summary>
        [DataMember]
        public string UserName { get; internal set; }

        /// <summary>
        /// Text form of the data.
        /// </summary>
        /// <returns>Text form.</returns>
        public override string ToString()
        {
            // Returns the raw connection string, which may be null.
            return ConnectionString;
        }
    }
}
