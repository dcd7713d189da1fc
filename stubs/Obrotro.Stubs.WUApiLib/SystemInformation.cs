// Stand-in for the Windows Update Agent's SystemInformation object (WUApiLib.SystemInformation, CLSID
// C01B9BA0-BEA7-41BA-B604-D0A36F469133). RebootRequired answers whether installed updates wait for a restart; here that
// is the marker file that Debian's package tools write when an update needs one (/var/run/reboot-required, or the
// file named by OBROTRO_REBOOT_REQUIRED_FILE).
using System;
using System.IO;

namespace WUApiLib
{
    public class SystemInformation
    {
        public bool RebootRequired
        {
            get
            {
                var marker = Environment.GetEnvironmentVariable("OBROTRO_REBOOT_REQUIRED_FILE");
                return File.Exists(string.IsNullOrEmpty(marker) ? "/var/run/reboot-required" : marker);
            }
        }
    }
}
