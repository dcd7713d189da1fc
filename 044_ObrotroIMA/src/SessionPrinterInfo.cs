/*
 * Pairs a printer name and driver name with a session GUID, all held as string properties.
 */
namespace Obrotro.IMA
{
    using System.Runtime.CompilerServices;

    public class SessionPrinterInfo : ImaCustomData
    {
        public string Name { get; set; }

        public string SessionGuid { get; set; }

        public string DriverName { get; set; }
    }
}
