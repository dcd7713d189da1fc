namespace Obrotro.CloudServices.Customers.ApiClient.Properties {
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.CloudServices.Customers.ApiClient.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CustomerIdInUse {
            get {
                return ResourceManager.GetString("CustomerIdInUse", resourceCulture);
            }
        }
        
        internal static string CustomerIdReserved {
            get {
                return ResourceManager.GetString("CustomerIdReserved", resourceCulture);
            }
        }
        
        internal static string CustomerNotFound {
            get {
                return ResourceManager.GetString("CustomerNotFound", resourceCulture);
            }
        }
        
        internal static string NoContent {
            get {
                return ResourceManager.GetString("NoContent", resourceCulture);
            }
        }
        
        internal static string OnboardingDataMissing {
            get {
                return ResourceManager.GetString("OnboardingDataMissing", resourceCulture);
            }
        }
        
        internal static string OnboardingNotFound {
            get {
                return ResourceManager.GetString("OnboardingNotFound", resourceCulture);
            }
        }
        
        internal static string OneOrMoreServicesUnableToProcessRequest {
            get {
                return ResourceManager.GetString("OneOrMoreServicesUnableToProcessRequest", resourceCulture);
            }
        }
        
        internal static string OrgIdInUse {
            get {
                return ResourceManager.GetString("OrgIdInUse", resourceCulture);
            }
        }
        
        internal static string Resources_de {
            get {
                return ResourceManager.GetString("Resources_de", resourceCulture);
            }
        }
        
        internal static string Resources_es {
            get {
                return ResourceManager.GetString("Resources_es", resourceCulture);
            }
        }
        
        internal static string Resources_fr {
            get {
                return ResourceManager.GetString("Resources_fr", resourceCulture);
            }
        }
        
        internal static string Resources_ja {
            get {
                return ResourceManager.GetString("Resources_ja", resourceCulture);
            }
        }
        
        internal static string Resources_zh_CN {
            get {
                return ResourceManager.GetString("Resources_zh_CN", resourceCulture);
            }
        }
        
        internal static string ServiceUnavailable {
            get {
                return ResourceManager.GetString("ServiceUnavailable", resourceCulture);
            }
        }
        
        internal static string UnableToProcessRequest {
            get {
                return ResourceManager.GetString("UnableToProcessRequest", resourceCulture);
            }
        }
        
        internal static string UnableToSendMailNotification {
            get {
                return ResourceManager.GetString("UnableToSendMailNotification", resourceCulture);
            }
        }
        
        internal static string UnableToValidateRequest {
            get {
                return ResourceManager.GetString("UnableToValidateRequest", resourceCulture);
            }
        }
    }
}
