/*
 * Builds a list of version-4 virtual applications by reading the client's registry keys under
 * Microsoft\SoftGrid instead of querying the client. The constructor walks the subkeys of the
 * local-machine Applications key. For each one it resolves an icon path in a fixed order: the
 * machine Icon value, then the current-user Icon value, then the client install path plus
 * sfttray.exe. Each name and its path become a VAPP4 in MyAppList. Afterwards it separately fills
 * DefaultDir and Launcher from the client's InstallPath. The three private helpers return null on
 * any failure, and every use of them sits inside a try, so a machine without the client ends with
 * an empty list and blank strings.
 */
namespace Obrotro.XenApp.PublishFromAppv {
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System;
    using System.Linq;


    /// <summary>
    /// Reads the Windows Registry to see if there is an AppV4 archive that has been packaged
    /// 
    /// This is not done using 'Streaming Feature' because that feature seems to be randomly (re)started.
    /// 
    /// </summary>
    public class AppV4_AppList {
        
        /// <summary>
        /// Holds one VAPP4 per local-machine application subkey, in the order GetSubKeyNames
        /// returns them. Entries whose icon lookups all failed are still added, with an empty icon
        /// path.
        /// </summary>
        public List< VAPP4 > MyAppList = new List< VAPP4 >();
        /// <summary>
        /// DefaultDir and Launcher both stay empty strings when InstallPath can't be read.
        /// </summary>
        public String DefaultDir = "";
        public String Launcher = "";

        public AppV4_AppList() {
            
            // 'Read from the registry to locate any AppV4 Applications in the Machine/User

            try {
                // Either helper may return null. A null lmApps makes GetSubKeyNames throw, and the
                // outer catch then leaves MyAppList empty. A null cuApps only matters when a
                // machine key has no Icon value.
                Microsoft.Win32.RegistryKey lmApps = this.GetLmApps();
                Microsoft.Win32.RegistryKey cuApps = this.GetCuApps();

                string[] fileNames = lmApps.GetSubKeyNames();
                foreach (string appname in fileNames) {

                    // Keeps the empty value if every lookup below fails, so the VAPP4 is still
                    // built.
                    string sVal = "";
                    RegistryKey appkey_lm = lmApps.OpenSubKey(appname);

                    try {
                        Object oVal = appkey_lm.GetValue("Icon");
                        if (oVal != null) {
                            sVal = oVal.ToString();
                        }
                        else {
                            // Did not find the LM version of the Icon, so maybe in user??
                            RegistryKey appkey_cu = cuApps.OpenSubKey(appname);
                            Object oVal_CU = appkey_cu.GetValue("Icon");
                            if (oVal_CU != null) {
                                sVal = oVal_CU.ToString();
                            }
                            else {
                                // look at the LM configuration for an installation path
                                RegistryKey lmConfiguration = GetLmConfiguration();
                                Object oVal_LMCFG = lmConfiguration.GetValue("InstallPath");
                                if( oVal_LMCFG != null) {
                                    sVal = oVal_LMCFG.ToString();
                                    // Adding the backslash only when it is missing gives exactly
                                    // one separator before the file name.
                                    if( !sVal.EndsWith(@"\")) {
                                        sVal = sVal + @"\";
                                    }
                                    sVal = sVal + @"sfttray.exe"; 
                                }
                            }
                        }
                    }
                    catch {
                    }

                    // Any failure in the lookup chain, such as a null user key, is swallowed
                    // above, and sVal keeps whatever it held at that point.
                    VAPP4 vCustApp = new VAPP4( appname, sVal );
                    MyAppList.Add( vCustApp );
                }
            }
            catch { };

            // Also grab the installation directory.  It might work
            // new way to get the registry value
            {
                // This runs separately from the loop, so DefaultDir and Launcher are set even when
                // no application subkeys were found.
                try {
                    RegistryKey lmConfiguration = GetLmConfiguration();
                    Object oVal_LMCFG = lmConfiguration.GetValue("InstallPath");
                    if (oVal_LMCFG != null) {
                        DefaultDir = oVal_LMCFG.ToString();
                        // Launcher is built the same way as the fallback icon path: InstallPath,
                        // one backslash, then sfttray.exe.
                        Launcher = oVal_LMCFG.ToString();
                        if ( !Launcher.EndsWith(@"\")) {
                            Launcher = Launcher + @"\";
                        }
                        Launcher = Launcher + @"sfttray.exe";
                    }
                } catch{ }
            }            
        }

        /// <summary>
        /// Opens the local machine key that lists the AppV4 client applications.
        /// </summary>
        /// <returns></returns>
        private Microsoft.Win32.RegistryKey GetLmApps() {
            // Tries Wow6432Node first and falls back to Software when that key doesn't exist. It
            // takes the last name in the version subkey list; an empty list indexes -1, throws,
            // and the method returns null.
            try {

                RegistryKey swKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node");
                if (swKey == null) {
                    swKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software");
                }

                RegistryKey msKey = swKey.OpenSubKey(@"Microsoft\SoftGrid");
                String[] versionKeys = msKey.GetSubKeyNames();

                RegistryKey vKey = msKey.OpenSubKey(versionKeys[versionKeys.Count() - 1]);
                return vKey.OpenSubKey("Client\\Applications");
            }
            catch { }
            return null;
        }

        private Microsoft.Win32.RegistryKey GetCuApps() {
            try {

                // This follows the same path as GetLmApps but under the current user, with no
                // Wow6432Node step.
                RegistryKey swKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software");

                RegistryKey msKey = swKey.OpenSubKey(@"Microsoft\SoftGrid");
                String[] versionKeys = msKey.GetSubKeyNames();

                RegistryKey vKey = msKey.OpenSubKey(versionKeys[versionKeys.Count() - 1]);
                return vKey.OpenSubKey("Client\\Applications");
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Uses the same lookup as GetLmApps but ends at Client\Configuration, where InstallPath is
        /// read. It is opened anew for each application that reaches the fallback, and once more
        /// for the launcher.
        /// </summary>
        private Microsoft.Win32.RegistryKey GetLmConfiguration() {
            try {
                RegistryKey swKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node");
                if (swKey == null) {
                    swKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software");
                }

                RegistryKey msKey = swKey.OpenSubKey(@"Microsoft\SoftGrid");
                String[] versionKeys = msKey.GetSubKeyNames();

                RegistryKey vKey = msKey.OpenSubKey(versionKeys[versionKeys.Count() - 1]);
                return vKey.OpenSubKey("Client\\Configuration");
            }
            catch { }
            return null;
        }
    }
}
