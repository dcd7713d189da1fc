/*
 * Represents one application taken from a version-5 package shortcut, with its target, arguments,
 * description, working directory and icon, for display and publishing. The constructor rewrites
 * the icon, target and working-directory strings through TranslateAppV5VariablesToNormal. It then
 * derives a farm-safe name, checks the farm for that name, and loads a 16x16 icon the same way
 * VAPP4 does: first as an icon file, then from the icon associated with the file.
 * VPKG5.ParseAShortcut is the caller shown. It passes paths already prefixed with the package
 * folder, and any [{AppVPackageRoot}], [{SystemX86}] or [{AppData}] token still in them is
 * replaced here.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Sdk;
using Obrotro.Management.Automation;
using System.Drawing.Imaging;
using System.Drawing;
using Image = System.Windows.Controls.Image;


namespace Obrotro.XenApp.PublishFromAppv {
    public class VAPP5 {
        public string MyName {
            get; set;
        }

        public string MyPervertedName {
            get; set;
        }
        public string MyVersion {
            get; set;
        }
        
        public string MyIconName {
            get; set;
        }
        
        public string MyTarget {
            get; set;
        }
        
        public string MyArguments {
            get; set;
        }
        
        public string MyDescription {
            get; set;
        }

        public string MyWorkingDirectory {
            get; set;
        }

        public bool IWantToPublish
        {
            get; set;
        }
        public bool bIsPublished {
            get; set;
        }
        public string sIsPublished {
            get; set;
        }
        public Image MyImage {
            get; set;
        }
        public BitmapImage MyBitmapImage {
            get; set;
        }
        public byte[] MyByteArrayImage;

        public string MyPackageName {
            get; set;
        }


        /// <summary>
        /// The argument order matters: package name first, then application name. ParseAShortcut
        /// passes the package name and the target's file name, such as app.exe.
        /// </summary>
        public VAPP5(string packagename, string appname, string iconname, string target, string arguments, string description, string workingdirectory ) {
            MyPackageName = packagename;
            MyName = appname;
            // The farm name comes from the application name, so app.exe becomes app_exe.
            MyPervertedName = PervertNameForXen(appname);
            // The translation must happen before the icon load, because MyIconName is the path the
            // loaders open. A null icon, target or working directory throws here, outside any try.
            MyIconName = TranslateAppV5VariablesToNormal(iconname);
            MyTarget = TranslateAppV5VariablesToNormal(target);
            MyArguments = arguments;
            MyDescription = description;
            MyWorkingDirectory = TranslateAppV5VariablesToNormal(workingdirectory);
            
            // The farm query runs once per instance, inside the constructor.
            bIsPublished = DoesAppExistInFarm(MyPervertedName);
            sIsPublished = bIsPublished.ToString();
            IWantToPublish = false;

            MyImage = new Image();
            // Create a new Image    

            try {
                // A path that still holds an unreplaced token, or that doesn't exist, fails here
                // or in the decoder and falls through to the associated-icon path.
                Uri iconUri = new Uri(MyIconName);
                // Create image source    
                IconBitmapDecoder ibd = new IconBitmapDecoder( iconUri , BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default );

                BitmapSource tbs = ibd.Frames[0];
                MyImage.Source = tbs;

                MyImage.Height = 16;
                MyImage.Width = 16;
                MyImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;


                MyBitmapImage = new BitmapImage( iconUri );

                // Only .ico files get their raw bytes copied. Other icon sources leave
                // MyByteArrayImage null on this path.
                if (MyIconName.ToLower().EndsWith(".ico")) {
                    Stream stream = File.OpenRead(MyIconName);

                    MyByteArrayImage = new byte[stream.Length];
                    stream.Read(MyByteArrayImage, 0, (int)stream.Length);
                    stream.Close();
                }
            }
            catch ( Exception e) {
                string s = e.Message;
                try {
                    // probably the icon doesn't exist so let's get the default from the application
                    Icon sysIcon = System.Drawing.Icon.ExtractAssociatedIcon(MyIconName);
                    BitmapSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());


                    MyImage.Source = imageSource;

                    MyImage.Height = 16;
                    MyImage.Width = 16;
                    MyImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;


                    MyBitmapImage = new BitmapImage();

                    // One BMP copy in memstream feeds both MyBitmapImage and MyByteArrayImage,
                    // with a rewind before each read.
                    MemoryStream memstream = new MemoryStream();
                    Bitmap Bitmap = sysIcon.ToBitmap();

                    Bitmap.Save(memstream, ImageFormat.Bmp);
                    memstream.Seek(0, SeekOrigin.Begin);
                    MyBitmapImage.BeginInit();
                    MyBitmapImage.StreamSource = memstream;
                    MyBitmapImage.EndInit();
                    memstream.Seek(0, SeekOrigin.Begin);
                    MyByteArrayImage = new byte[memstream.Length];
                    memstream.Read(MyByteArrayImage, 0, MyByteArrayImage.Length);

                }
                catch (Exception ee) {
                    string ss = ee.Message;
                    // When both loads fail, the image has no source and only its height set.
                    MyImage.Height = 16;
                }

            }
        }
        #region AppV 5 Variable Translation
        /// <summary>
        /// Replaces each of the three tokens wherever it appears. For example,
        /// C:\ProgramData\App-V\id\ver\[{AppVPackageRoot}]\app.exe becomes
        /// C:\ProgramData\App-V\id\ver\Root\app.exe, and [{SystemX86}] becomes Root\VFS\SystemX86.
        /// Other tokens are left untouched.
        /// </summary>
        public string TranslateAppV5VariablesToNormal( string input ) {
            string sRet = input.Replace("[{AppVPackageRoot}]", "Root");
            sRet = sRet.Replace("[{SystemX86}]", "Root\\VFS\\SystemX86");
            sRet = sRet.Replace("[{AppData}]", "Root\\VFS\\AppData");
            return sRet;
        }
        #endregion AppV 5 Variable Translation

        #region XenApp SDK calls against the farm... directly
        /// <summary>
        /// Strips off the illegal characters in a string name of an application
        /// </summary>
        /// <param name="inputname"></param>
        /// <returns>A publish able name for an application</returns>
        public string PervertNameForXen(string inputname) {
            // Uses the same character replacement as VAPP4: each of \ ; : # . * ? = < > | [ ] ( )
            // becomes an underscore, so "My App (x64)" gives "My App _x64_". A null input yields
            // "BadAppName".
            String newname = "BadAppName";

            try {
                String s1, s2, s3, s4, s5, s6, s7;
                String s8, s9, s10, s11, s12, s13;

                s1 = inputname.Replace('\\', '_');
                s2 = s1.Replace(';', '_');
                s3 = s2.Replace(':', '_');
                s4 = s3.Replace('#', '_');
                s5 = s4.Replace('.', '_');
                s6 = s5.Replace('*', '_');
                s7 = s6.Replace('?', '_');
                s8 = s7.Replace('=', '_');
                s9 = s8.Replace('<', '_');
                s10 = s9.Replace('>', '_');
                s11 = s10.Replace('|', '_');
                s12 = s11.Replace('[', '_');
                s13 = s12.Replace(']', '_');
                s13 = s13.Replace('(', '_');
                s13 = s13.Replace(')', '_');

                newname = s13;
            }
            catch {
                // something when wrong so we're just going to eat it.
            }
            return (newname);
        }
        
        /// <summary>
        /// Determines whether an application by the suplied name exists
        /// </summary>
        /// <param name="AppName"></param>
        /// <returns>bool</returns>
        public bool DoesAppExistInFarm(String AppName) {
            try {
                // Queries the farm by browser name. The first result returns true; an empty result
                // or any exception returns false.
                GetXAApplicationByName gaCmd = new GetXAApplicationByName();
                gaCmd.BrowserName = new String[] { AppName };

                foreach (XAApplication ApplicationsFound in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<XAApplication>(gaCmd)) {

                    return true;
                }

            }
            catch (Exception e) {
                // ignore
                string s = e.Message;
                return false;
            }
            return false;
        }

        #endregion XenApp SDK calls against the farm... directly

    }
}
