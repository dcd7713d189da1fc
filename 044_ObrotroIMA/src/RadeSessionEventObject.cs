/*
 * Carries the fields of one session event as settable properties with no logic. Identity, client,
 * user, server and application details are held as strings beside a few numeric codes.
 */
namespace Obrotro.IMA
{
    using System;
    using System.Runtime.CompilerServices;

    public class RadeSessionEventObject : ImaCustomData
    {
        public uint Dummy { get; set; }

        public uint Version { get; set; }

        /// <summary>
        /// State and SessionType are single bytes, unlike the uint fields around them, so they hold
        /// only 0 to 255.
        /// </summary>
        public byte State { get; set; }

        public byte SessionType { get; set; }

        public uint ProductType { get; set; }

        public string SessionGuid { get; set; }

        /// <summary>
        /// StartTime is a string, not a date type, so its format is whatever the setter supplies.
        /// </summary>
        public string StartTime { get; set; }

        public string SessionName { get; set; }

        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public string UserName { get; set; }

        public string UserDomain { get; set; }

        public string ServerName { get; set; }

        public string AppName { get; set; }

        public string LaunchedBrowserName { get; set; }

        public string InitialBrowserName { get; set; }

        public string UncPath { get; set; }

        public uint HostId { get; set; }
    }
}
