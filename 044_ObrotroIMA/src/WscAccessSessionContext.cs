/*
 * Holds an access session's context as settable properties: version and product numbers, session
 * and farm identifiers, a conditions string and an enabled flag, with no checks.
 */
namespace Obrotro.IMA
{
    using System;
    using System.Runtime.CompilerServices;

    public class WscAccessSessionContext : ImaCustomData
    {
        public uint Version { get; set; }

        public uint SessionProductType { get; set; }

        public uint SessionProductVersion { get; set; }

        public string SessionGuid { get; set; }

        public string FarmGuid { get; set; }

        public string Farmname { get; set; }

        public string Conditions { get; set; }

        public bool Enabled { get; set; }
    }
}
