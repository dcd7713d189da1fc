/*
 * Plain property bag, not a TaskParams, holding a license server name and port.
 */
using System.Security.Cryptography.X509Certificates;
using Obrotro.Diagnostics;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using System.Management.Automation;
using System.Security;

namespace Obrotro.XenApp.Service
{
    public class LicenseServerParams
    {
        public string ServerName { get; set; }
        /// <summary>
        /// Nullable, so an unset port differs from zero.
        /// </summary>
        public int? PortNumber { get; set; }
    }
}
