using System.Globalization;
using System.Resources;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace Obrotro.XenApp.Data {
    [DebuggerNonUserCodeAttribute()]
    [GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.0.0")]
    internal class LocalizedStrings {
        private static System.Resources.ResourceManager _resourceManager;
        
        private static System.Globalization.CultureInfo _culture;
        
        protected LocalizedStrings() {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Obrotro.XenApp.Data.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }
        
        internal static string Format(string format, params object[] args) {
            return string.Format(LocalizedStrings.Culture, format, args);
        }
        
        internal static string Allowed {
            get {
                return LocalizedStrings.Raw.Allowed;
            }
        }
        
        internal static string Denied {
            get {
                return LocalizedStrings.Raw.Denied;
            }
        }
        
        internal static string InvalidStringRepresentation {
            get {
                return LocalizedStrings.Raw.InvalidStringRepresentation;
            }
        }
        
        internal class Raw {
            
            private Raw() {
            }
            
            internal static string Allowed {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Allowed", LocalizedStrings.Culture);
                }
            }
            
            internal static string Denied {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Denied", LocalizedStrings.Culture);
                }
            }
            
            internal static string InvalidStringRepresentation {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidStringRepresentation", LocalizedStrings.Culture);
                }
            }
        }
    }
}
