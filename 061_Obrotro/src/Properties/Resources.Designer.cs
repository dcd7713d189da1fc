namespace Obrotro.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to The enumeration value does not have exactly one EmbeddedResource attribute.
        /// </summary>
        internal static string EnumValueDoesNotHaveEmbeddedResourceAttribute {
            get {
                return ResourceManager.GetString("EnumValueDoesNotHaveEmbeddedResourceAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The expression must refer to a property.
        /// </summary>
        internal static string ExpressionMustReferToAProperty {
            get {
                return ResourceManager.GetString("ExpressionMustReferToAProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The calling thread cannot access this object because a different thread owns it.
        /// </summary>
        internal static string InvalidThreadContext {
            get {
                return ResourceManager.GetString("InvalidThreadContext", resourceCulture);
            }
        }
    }
}
