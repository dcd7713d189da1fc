namespace Obrotro.Streaming.Profiles.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals((object)resourceMan, (object)null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.Streaming.Profiles.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to {0} is an invalid profile.
        /// </summary>
        public static string InvalidProfile(string profileName) {
            return Resources.Format(Resources.Raw.InvalidProfile, profileName);
        }

        ///<summary>
        /// String resources that are not TranslationLevel.Localize or TranslationLevel.LocalizeText-- no language variants.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw
        {
            private Raw()
            {
            }

            /// <summary>
            ///   Looks up a raw string similar to {0} is an invalid profile.
            /// </summary>
            public static string InvalidProfile
            {
                get
                {
                    return Resources.ResourceManager.GetString("InvalidProfile", Resources.Culture);
                }
            }
        }
    }
}
