/*
 * Holds a required service name and an optional node name. It renders them as "ServiceName=…
 * NodeName=…", leaving out any empty part.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Logging
{
    [Serializable]
    public sealed class ObrotroServiceContext : ISafeLog
    {
        public ObrotroServiceContext(string serviceName, string nodeName = null)
        {
            ServiceName = serviceName ?? throw new ArgumentNullException(nameof(serviceName));
            NodeName = nodeName;
        }

        public string ServiceName { get; set; }

        public string NodeName { get; set; }

        /// <summary>
        /// The text is built on first read and cached, so later changes to ServiceName or NodeName
        /// do not show.
        /// </summary>
        public string Message => _message ?? (_message = string.Join(" ", GetProperties()));

        private IEnumerable<string> GetProperties()
        {
            if (!string.IsNullOrEmpty(ServiceName))
            {
                yield return "ServiceName=" + ServiceName;
            }

            if (!string.IsNullOrEmpty(NodeName))
            {
                yield return "NodeName=" + NodeName;
            }
        }

        private string _message;
    }
}
