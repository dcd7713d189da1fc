/*
 * Represents one version-4 virtual application for display and publishing. The constructor takes a
 * name and an icon path, derives a farm-safe name, checks whether the farm already has an
 * application by that name, and loads a 16x16 icon. It first loads the path as an icon file,
 * filling MyImage and MyBitmapImage, and for .ico files MyByteArrayImage holds the raw bytes. On
 * any failure it extracts the icon associated with the file, such as an executable, and stores it
 * as BMP bytes. The farm check runs synchronously in the constructor, so building a list of these
 * issues one query per application.
 */
namespace Obrotro.XenApp.PublishFromAppv {
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Interop;

    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Sdk;
    using Obrotro.Management.Automation;
    using System.Drawing.Imaging;
    using System.Drawing;
    using Image = System.Windows.Controls.Image;

    public class VAPP4 {
        public string MyName {
            get; set;
        }

        /// <summary>
        /// Holds the result of PervertNameForXen on MyName. This value, not MyName, is what the
        /// farm lookup uses.
        /// </summary>
        public string MyPervertedName {
            get;
            set;
        }
        public string MyVersion {
            get; set;
        }
        public string MyIconName {
            get; set;
        }
        
        /// <summary>
        /// IWantToPublish always starts false. bIsPublished comes from the farm check, and
        /// sIsPublished is its text form, "True" or "False".
        /// </summary>
        public bool IWantToPublish {
            get; set;
        }
        public bool bIsPublished {
            get;set;
        }
        public string sIsPublished {
            get; set;
        }
        public Image MyImage {
            get;set;
        }
        public BitmapImage MyBitmapImage {
            get;set;
        }
        /// <summary>
        /// MyByteArrayImage stays null when the primary load succeeds for a non-.ico path, or when
        /// both loads fail.
        /// </summary>
        public byte[] MyByteArrayImage;
        
        public string MyPackageName {
            get; set;
        }

        public VAPP4 ( string name, string icon ) {
            MyName = name;
            MyPervertedName = PervertNameForXen(name);
            MyIconName = icon;
            bIsPublished = DoesAppExistInFarm(MyPervertedName);
            sIsPublished = bIsPublished.ToString();
            IWantToPublish = false;

            //Create a new Image    
            MyImage = new Image();
            
            //Make the image source the bitmap    
            try {
                // A plain local path like C:\x\y.ico becomes a file URI. An empty icon path throws
                // here and sends control to the fallback.
                Uri iconUri = new Uri(MyIconName);


                // Create image source    
                IconBitmapDecoder ibd = new IconBitmapDecoder( iconUri , BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default );

                // Only the first frame of the icon file is shown.
                BitmapSource tbs = ibd.Frames[0];
                MyImage.Source = tbs;

                MyImage.Height = 16;
                MyImage.Width = 16;
                MyImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                MyBitmapImage = new BitmapImage( iconUri );

                
                // The extension test ignores case. For other sources, such as an .exe, the byte
                // array is not filled on this path.
                if (MyIconName.ToLower().EndsWith(".ico")) {
                    Stream stream = File.OpenRead(MyIconName);

                    MyByteArrayImage = new byte[stream.Length];
                    stream.Read(MyByteArrayImage, 0, (int)stream.Length);
                    stream.Close();
                }
            }
            catch {

                // The fallback asks the system for the icon associated with the file at
                // MyIconName.
                try {
                    // probably the icon doesn't exist so let's get the default from the application
                    Icon sysIcon = System.Drawing.Icon.ExtractAssociatedIcon(MyIconName);
                    BitmapSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                
    
                    MyImage.Source = imageSource;
                    
                MyImage.Height = 16;
                MyImage.Width = 16;
                MyImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                MyBitmapImage = new BitmapImage();

                // The BMP bytes are written once into memstream. It is rewound before each reader,
                // so both the BitmapImage and the byte copy start at byte 0.
                MemoryStream memstream = new MemoryStream();
                Bitmap Bitmap = sysIcon.ToBitmap();

                Bitmap.Save(memstream,ImageFormat.Bmp);
                memstream.Seek(0, SeekOrigin.Begin );
                MyBitmapImage.BeginInit();
                MyBitmapImage.StreamSource = memstream;
                MyBitmapImage.EndInit();
                memstream.Seek(0, SeekOrigin.Begin );
                MyByteArrayImage = new byte[ memstream.Length ];
                memstream.Read( MyByteArrayImage, 0, MyByteArrayImage.Length );

                }
                catch {
                    // If both attempts fail, the image keeps no source and only its height is set.
                    MyImage.Height = 16;

                }
 
            }
        }

        #region XenApp SDK calls against the farm... directly
        /// <summary>
        /// Strips off the illegal characters in a string name of an application
        /// </summary>
        /// <param name="inputname"></param>
        /// <returns>A publish able name for an application</returns>
        public string PervertNameForXen(string inputname) {
            // Replaces each of \ ; : # . * ? = < > | [ ] ( ) with an underscore, one character at
            // a time, and keeps everything else. For example, "Office.Word (x86)" becomes
            // "Office_Word _x86_". A null input throws inside the try, and the method returns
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
                // Asks the farm for applications whose browser name equals AppName. The first
                // result returns true; no results, or any error such as no farm connection, give
                // false.
                GetXAApplicationByName gaCmd = new GetXAApplicationByName();
                gaCmd.BrowserName = new String[] { AppName };

                foreach (XAApplication ApplicationsFound in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand< XAApplication >(gaCmd)) {

                    return true;
                }

            }
            catch (Exception e ){
                // ignore
                String s = e.Message;
                return false;
            }
            return false;
        }

        #endregion XenApp SDK calls against the farm... directly

    }
}
