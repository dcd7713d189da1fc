using System;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    /// An object that expresses the details of a connection event.
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Get or set the exception that was thrown during connection.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Kept as text rather than an enum, so any failure category name can be carried.
        /// </summary>
        public string ConnectionFailureType { get; set; }

        public string ConnectionType { get; set; }

        /// <summary>
        /// Print out connection status details.
        /// </summary>
        /// <returns>Human-readable form of the object.</returns>
        public override string ToString()
        {
            // Null members format as empty text, so this never throws on a partly filled object.
            return string.Format("ConnectionType={0} ConnectionFailureType={1} Exception={2}", this.ConnectionType, this.ConnectionFailureType, this.Exception);
        }
    }
}
