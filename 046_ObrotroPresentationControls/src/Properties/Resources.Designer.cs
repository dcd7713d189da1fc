namespace Obrotro.Presentation.Properties {
    using System;
    using System.Globalization;
    using System.Resources;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Written for the build from the keys this library reads; Resources.resx holds the strings.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources {
        
        private static CultureInfo _culture;

        private static ResourceManager CreateResourceManager()
        {
            return new ResourceManager("Obrotro.Presentation.Properties.Resources", typeof(Resources).Assembly);
        }

        private Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager => _resourceManager.Value;
        private static global::System.Lazy<ResourceManager> _resourceManager = new global::System.Lazy<ResourceManager>(new Func<ResourceManager>(CreateResourceManager));
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }

        /// <summary>
        ///   Formats the localized string &quot;ConverterInputTypeInvalid&quot;.
        /// </summary>
        public static string ConverterInputTypeInvalid(string typeName) {
            return string.Format(Culture, RawResources.ConverterInputTypeInvalid, typeName);
        }
        
        /// <summary>
        ///   Formats the localized string &quot;ConverterTargetTypeInvalid&quot;.
        /// </summary>
        public static string ConverterTargetTypeInvalid(string typeName) {
            return string.Format(Culture, RawResources.ConverterTargetTypeInvalid, typeName);
        }
        
        public static string PropertySheetAcceptButtonText => RawResources.PropertySheetAcceptButtonText;
        
        public static string PropertySheetApplyButtonText => RawResources.PropertySheetApplyButtonText;
        
        public static string PropertySheetCancelButtonText => RawResources.PropertySheetCancelButtonText;
        
        public static string WizardBackButtonText => RawResources.WizardBackButtonText;
        
        public static string WizardNextButtonText => RawResources.WizardNextButtonText;
        
        public static string WizardFinishButtonText => RawResources.WizardFinishButtonText;
        
        public static string WizardCancelButtonText => RawResources.WizardCancelButtonText;
        
        /// <summary>
        ///   The unformatted strings.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class RawResources {
            
            private RawResources() {
            }
            
            public static string ConverterInputTypeInvalid => ResourceManager.GetString("ConverterInputTypeInvalid", Culture);
            
            public static string ConverterTargetTypeInvalid => ResourceManager.GetString("ConverterTargetTypeInvalid", Culture);
            
            public static string PropertySheetAcceptButtonText => ResourceManager.GetString("PropertySheetAcceptButtonText", Culture);
            
            public static string PropertySheetApplyButtonText => ResourceManager.GetString("PropertySheetApplyButtonText", Culture);
            
            public static string PropertySheetCancelButtonText => ResourceManager.GetString("PropertySheetCancelButtonText", Culture);
            
            public static string WizardBackButtonText => ResourceManager.GetString("WizardBackButtonText", Culture);
            
            public static string WizardNextButtonText => ResourceManager.GetString("WizardNextButtonText", Culture);
            
            public static string WizardFinishButtonText => ResourceManager.GetString("WizardFinishButtonText", Culture);
            
            public static string WizardCancelButtonText => ResourceManager.GetString("WizardCancelButtonText", Culture);
        }
    }
}
