namespace Obrotro.IconConverter.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Written for the build from the keys this library reads; Resources.resx holds the strings.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        private Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals((object)resourceMan, (object)null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.IconConverter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Format(string format, params object[] args) {
            return string.Format(Culture, format, args);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}x{1}, {2} bpp.
        /// </summary>
        public static string IconFormatString(int width, int height, short bpp) {
            return Resources.Format(Resources.Raw.IconFormatString, width, height, bpp);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data is not a valid icon.
        /// </summary>
        public static string InvalidIconData {
            get {
                return Resources.Raw.InvalidIconData;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The icon image format is not supported.
        /// </summary>
        public static string UnsupportedIconImage {
            get {
                return Resources.Raw.UnsupportedIconImage;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No icon is associated with {0}.
        /// </summary>
        public static string NoAssociatedIcon(string fileType) {
            return Resources.Format(Resources.Raw.NoAssociatedIcon, fileType);
        }

        ///<summary>
        /// String resources that are not TranslationLevel.Localize or TranslationLevel.LocalizeText-- no language variants.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw
        {
            private Raw()
            {
            }

            public static string IconFormatString
            {
                get
                {
                    return Resources.ResourceManager.GetString("IconFormatString", Resources.Culture);
                }
            }

            public static string InvalidIconData
            {
                get
                {
                    return Resources.ResourceManager.GetString("InvalidIconData", Resources.Culture);
                }
            }

            public static string UnsupportedIconImage
            {
                get
                {
                    return Resources.ResourceManager.GetString("UnsupportedIconImage", Resources.Culture);
                }
            }

            public static string NoAssociatedIcon
            {
                get
                {
                    return Resources.ResourceManager.GetString("NoAssociatedIcon", Resources.Culture);
                }
            }
        }
    }
}
