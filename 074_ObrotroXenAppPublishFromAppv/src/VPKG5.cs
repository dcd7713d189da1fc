/*
 * Reads one version-5 package's AppxManifest.XML and turns each shortcut extension in it into a
 * VAPP5. The constructor stores the package identifiers, opens the manifest with a forward-only
 * XmlReader, and hands each appv:Extension element's subtree to ProcessAnExtension. That method
 * checks the Category attribute and passes AppV.Shortcut subtrees to ParseAShortcut.
 * ParseAShortcut collects the target, icon, arguments, description and working directory, expands
 * paths under <installation root>\<PkgId>\<PkgVerId>, and adds a VAPP5 when the file name, icon
 * and target are all non-empty. MyPkgId and MyPkgVerId are assigned before parsing begins, since
 * path expansion reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;


namespace Obrotro.XenApp.PublishFromAppv {
    public class VPKG5 {
        public string MyName = null;
        public string MyPkgId = null;
        public string MyPkgVerId = null;
        public string MyVersion = null;
        public string MyAppxManifest = null;

        /// <summary>
        /// Filled only by ParseAShortcut, with one entry per qualifying shortcut, in manifest
        /// order.
        /// </summary>
        public List<VAPP5> MyApplications = new List<VAPP5>();
        
        public VPKG5 ( String name, String pkgid, String pkgverid, String version, String appxmanifest ) {
            MyName = name;
            MyPkgId = pkgid;
            MyPkgVerId = pkgverid;
            MyVersion = version;
            MyAppxManifest = appxmanifest;
            
            try {
                // A missing or unreadable manifest throws. The catch below shows a message box,
                // and MyApplications stays empty, or keeps the entries added before a mid-file
                // error.
                using (XmlReader reader = XmlReader.Create(MyAppxManifest)) {
                    while (reader.Read()) {
                        switch (reader.NodeType) {
                            case XmlNodeType.Element:
                                // Matching uses the qualified name upper-cased, so an element
                                // matches only if its prefix is literally appv, in any letter
                                // case. Appv:Extensions does not match, because the comparison is
                                // exact.
                                switch( reader.Name.ToUpper() ) {
                                    case "APPV:EXTENSION":
                                        // The subtree reader starts before the Extension element,
                                        // so its first element is the Extension itself. That is
                                        // why ProcessAnExtension tests for APPV:EXTENSION again.
                                        XmlReader xRdr = reader.ReadSubtree();
                                        ProcessAnExtension(xRdr);
                                        break;
                                    default:
                                        break;
                                }
                            break;
                            case XmlNodeType.Attribute:
                                break;

                            case XmlNodeType.Text:
                                break;

                            case XmlNodeType.CDATA:
                                break;

                            case XmlNodeType.EntityReference:
                                break;

                            case XmlNodeType.Entity:
                                break;

                            case XmlNodeType.ProcessingInstruction:
                                break;

                            case XmlNodeType.EndElement:
                                break;

                            case XmlNodeType.EndEntity:
                                break;

                            case XmlNodeType.XmlDeclaration:
                                break;                        
                        } // end switch
                    } // end while
                } // end using
            } catch ( Exception e ) {
                System.Windows.MessageBox.Show(e.Message, Properties.Resources.ProductName + ": Error Reading AppxManifest.xml");
            }

        }
       
        /// <summary>
        /// Reads the Category attribute of the Extension. Only AppV.Shortcut leads anywhere; every
        /// other category, listed or not, just continues the read loop.
        /// </summary>
        void ProcessAnExtension (XmlReader xR) {
            try {
                while (xR.Read()) {
                    switch (xR.NodeType) {
                        case XmlNodeType.Element:
                            switch (xR.Name.ToUpper()) {
                                case "APPV:EXTENSION":
                                    if (xR.HasAttributes) {
                                        // GetAttribute returns null when Category is absent.
                                        // ToUpper then throws, and the catch ends the processing
                                        // of this subtree.
                                        string sAttribValue = xR.GetAttribute("Category");
                                        switch (sAttribValue.ToUpper()) {
                                            case "APPV.APPPATH":
                                                continue;
                                            case "APPV.SHORTCUT":
                                                // The Extension's own subtree is passed on, so
                                                // ParseAShortcut sees the Extension and Shortcut
                                                // elements before the shortcut's fields.
                                                ParseAShortcut(xR.ReadSubtree());
                                                continue;
                                            case "APPV.FILETYPEASSOCIATION":
                                                continue;
                                            case "APPV.COM":
                                                continue;
                                            case "APPV.URLPROTOCOL":
                                                continue;
                                            case "APPV.APPLICATIONCAPABILITIES":
                                                continue;
                                            case "APPV.SOFTWARECLIENT":
                                                continue;
                                            case "APPV.FONTS":
                                                continue;
                                            case "APPV.SERVICE":
                                                continue;
                                            case "APPV.OBJECTS":
                                                continue;
                                            default:
                                                continue;
                                        }
                                    }
                                    // An Extension with no attributes is skipped.
                                    break;                           
                            }
                            break;

                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            } catch { }
        }

        private void ParseAShortcut(XmlReader xS) {
            // Each field defaults to an empty string, so an element missing from the manifest
            // leaves its field empty rather than null.
            string sFile = "";
            string sIconName = "";
            string sTarget = "";
            string sArgs = "";
            string sDesc = "";
            string sWorkingDir = "";
            while (xS.Read()) {
                switch (xS.NodeType) {
                    case XmlNodeType.Element:
                        switch (xS.Name.ToUpper()) {
                            case "APPV:EXTENSION":
                                break;
                            case "APPV:SHORTCUT":
                                break;
                            case "APPV:FILE":
                                break;
                            case "APPV:TARGET":
                                // This is the executable to be run
                                // it will include all of the normal application v5 variables, and is a directory structure
                                // for where in the VFS it actually exists.
                                try {
                                    // ReadElementContentAsString consumes the whole element and
                                    // moves the reader past it.
                                    string sOrigFile = xS.ReadElementContentAsString();

                                    // Takes the text after the last backslash. For example,
                                    // [{ProgramFilesX86}]\Vendor\app.exe gives app.exe; a string
                                    // with no backslash gives LastIndexOf of -1, so the whole
                                    // string is kept.
                                    sFile = sOrigFile.Substring( sOrigFile.LastIndexOf("\\") + 1 ); ;
                                    sTarget = TranslateManifestVarsToSystemVars(sOrigFile);

                                }
                                catch {

                                }

                                break;
                            case "APPV:ICON":
                                try {
                                    // Icon paths get the same expansion as the target, so they
                                    // point into the package folder.
                                    sIconName = TranslateManifestVarsToSystemVars(xS.ReadElementContentAsString());

                                }
                                catch {

                                }
                                break;
                            case "APPV:ARGUMENTS":
                                try {
                                    sArgs = xS.ReadElementContentAsString();

                                }
                                catch {

                                }
                                break;
                            case "APPV:WORKINGDIRECTORY":
                                try {
                                    sWorkingDir = TranslateManifestVarsToSystemVars(xS.ReadElementContentAsString());

                                }
                                catch {

                                }
                                break;
                            case "APPV:DESCRIPTION":
                                try {
                                    sDesc = xS.ReadElementContentAsString();

                                }
                                catch {

                                }
                                break;
                            case "APPV:APPUSERMODELID":
                                break;
                            case "APPV:SHOWCOMMAND":
                                break;
                            case "APPV:APPLICATIONID":
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute:
                        break;
                }
            }

            // A shortcut yields an application only when the file name, icon and target are all
            // non-empty. Arguments, description and working directory may stay empty.
            if (sFile.Length >0 && sIconName.Length > 0 && sTarget.Length > 0 ) {
                // MyName is the package name and sFile is the file name, matching the VAPP5
                // constructor's order.
                MyApplications.Add( new VAPP5( MyName, sFile, sIconName, sTarget, sArgs, sDesc, sWorkingDir ) );
            }

        }

        /// <summary>
        /// Rewrites only a recognised leading token into a folder under Root\VFS, and then always
        /// prefixes the installation root, package id and version id. For example,
        /// [{ProgramFilesX86}]\Vendor\app.exe with root C:\ProgramData\App-V becomes
        /// C:\ProgramData\App-V\&lt;PkgId&gt;\&lt;PkgVerId&gt;\Root\VFS\ProgramFilesX86\Vendor\app.exe.
        /// An unrecognised token is left in place and is still prefixed.
        /// </summary>
        public string TranslateManifestVarsToSystemVars (string origtarget ) {
            String sRet = origtarget;

            if (origtarget.StartsWith("[{ProgramFilesX86}]")) {
                sRet = origtarget.Replace("[{ProgramFilesX86}]", "Root\\VFS\\ProgramFilesX86");
            }
            else if (origtarget.StartsWith("[{ProgramFiles}]")) {
                sRet = origtarget.Replace("[{ProgramFiles}]", "Root\\VFS\\ProgramFiles");
            }
            else if (origtarget.StartsWith("[{Common Files}]")) {
                sRet = origtarget.Replace("[{AppVPackageRoot}]", "Root");
            }
            else if (origtarget.StartsWith("[{CommonFiles}]")) {
                sRet = origtarget.Replace("[{CommonFiles}]", "Root\\VFS\\CommonFiles");
            }


            return GetLmConfiguration4PackageInstallationRoot() + @"\" + MyPkgId + @"\" + MyPkgVerId + @"\" + sRet;

        }


        /// <summary>
        /// Uses the same lookup as in AppV5_PkgAppList. It is called on each path expansion, and it
        /// returns null on a missing key or value, which then concatenates as an empty string.
        /// </summary>
        private string GetLmConfiguration4PackageInstallationRoot() {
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
            } catch {}

            return null;
        }
    }
}
