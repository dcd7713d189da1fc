/*
 * Collects the version-5 virtual packages on this machine by running the client's PowerShell
 * cmdlet in an in-process runspace. The constructor imports the appvclient module and invokes
 * Get-AppvClientPackage -All. For each result it reads Name, PackageId, VersionId and Version and
 * builds the manifest path <installation root>\<PackageId>\<VersionId>\AppxManifest.XML. From
 * those values it constructs a VPKG5, which parses that manifest itself. A failure in the
 * PowerShell stage shows a message box and keeps any packages already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

using System.Collections.ObjectModel;
using System.Windows;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace Obrotro.XenApp.PublishFromAppv
{
    public class AppV5_PkgAppList
    {
        public List<VPKG5> MyPkgList = new List<VPKG5>();

        public AppV5_PkgAppList()
        {
            MyPkgList = new List<VPKG5>();
            try {
                InitialSessionState runspaceConfiguration = InitialSessionState.CreateDefault();
                Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                // The module import runs in the same runspace as the later cmdlet pipeline, so the
                // imported commands are available to it.
                Pipeline scriptInvoker = runspace.CreatePipeline("Import-Module appvclient\r\n");
                scriptInvoker.Invoke();

                Pipeline pipeline = runspace.CreatePipeline();

                //Here's how you add a new script with arguments
                Command myCommand = new Command("Get-AppvClientPackage");
                myCommand.Parameters.Add("-All");
                pipeline.Commands.Add(myCommand);

                // Execute PowerShell script
                String test = myCommand.CommandText + " " + myCommand.Parameters[0].Name;

                Collection<PSObject> results = pipeline.Invoke();

                string orig = results.Count.ToString() + " Packages returned.";

                foreach ( PSObject obj in results ) {
                    // These member reads sit outside the inner try. An exception here ends the
                    // whole loop through the outer catch instead of skipping one package.
                    string pkgname = (obj.Members["Name"].Value).ToString();
                    string pkgid = (obj.Members["PackageId"].Value).ToString();
                    string pkgverid = (obj.Members["VersionId"].Value).ToString();
                    string version = (obj.Members["Version"].Value).ToString();

                    try {
                        // The installation root is looked up again for each package. With root
                        // C:\ProgramData\App-V, id abc and version def, the path is
                        // C:\ProgramData\App-V\abc\def\AppxManifest.XML. A null root concatenates
                        // as an empty string, so the path starts with a backslash.
                        string appxmanifest = GetLmConfiguration4PackageInstallationRoot() + @"\" + pkgid + @"\" + pkgverid + @"\AppxManifest.XML";

                        VPKG5 pkg5 = new VPKG5(pkgname, pkgid, pkgverid, version, appxmanifest);
                        MyPkgList.Add(pkg5);
                    } catch {}

                }
            }
            catch (Exception e )
	            {
                // The message box is titled with the product name from resources, and the
                // constructor still returns normally.
                System.Windows.MessageBox.Show(e.Message, Properties.Resources.ProductName + ": PowerShell Error for App-V 5");
            }

        }

        /// <summary>
        /// Reads PackageInstallationRoot from the client's Streaming key and strips trailing
        /// backslashes. A value such as %ProgramData%\App-V splits on % into "", "ProgramData" and
        /// "\App-V", and becomes that variable's value followed by \App-V. The C:\ProgramData\App-V
        /// default survives only when a %-value doesn't split into exactly three parts. A missing
        /// key or value throws, and the method returns null instead.
        /// </summary>
        private String GetLmConfiguration4PackageInstallationRoot() {
            string strInstallationPath = "C:\\ProgramData\\App-V";
            try {
                Microsoft.Win32.RegistryKey LMConfigKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\AppV\Client\Streaming");
                String strInstallationPathValue = LMConfigKey.GetValue("PackageInstallationRoot").ToString();

                if (strInstallationPathValue.EndsWith(@"\")) {
                    strInstallationPathValue = strInstallationPathValue.TrimEnd('\\');
                }

                if (strInstallationPathValue.StartsWith("%")) {
                    string[] DirParts = strInstallationPathValue.Split('%');
                    if( DirParts.Count() == 3 ) {
                        string VarValue = Environment.GetEnvironmentVariable(DirParts[1]);
                        if (!VarValue.EndsWith(@"\")) {
                            VarValue = VarValue.TrimEnd('\\');
                        }
                        strInstallationPath = VarValue + DirParts[2];
                    }
                }
                else {
                    strInstallationPath = strInstallationPathValue;
                }

                return strInstallationPath;
            } catch {
            }

            return null;
        }

    }
}
