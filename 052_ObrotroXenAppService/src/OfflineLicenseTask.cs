/*
 * Parameter and result types for offline licenses, which can be selected by user names or by
 * license objects.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetOfflineLicenseParams : TaskParams
    {
        public string[] UserName { get; set; }
        public XAOfflineLicense[] InputLicense { get; set; }
    }

    public class GetOfflineLicenseResults : TaskResults
    {
        public XAOfflineLicense[] Licenses { get; set; }
    }
}
