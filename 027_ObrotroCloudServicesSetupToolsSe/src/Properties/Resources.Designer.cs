namespace Obrotro.CloudServices.SetupTools.Setup.Properties
{
    using System;
    using System.Resources;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "6.2.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources
    {
        
        static global::System.Lazy<global::System.Resources.ResourceManager> _resourceManager = new global::System.Lazy<global::System.Resources.ResourceManager>(CreateResourceManager);
        
        static global::System.Globalization.CultureInfo _culture;

        private Resources() {
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "6.2.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class RawResources {
            
            private RawResources() {
            }

            public static string ArgumentsAbsent {
                get {
                    return ResourceManager.GetString("ArgumentsAbsent", Resources.Culture);
                }
            }

            public static string ConfirmRestart {
                get {
                    return ResourceManager.GetString("ConfirmRestart", Resources.Culture);
                }
            }

            public static string ConfirmUninstall {
                get {
                    return ResourceManager.GetString("ConfirmUninstall", Resources.Culture);
                }
            }

            public static string ConflictingBundle {
                get {
                    return ResourceManager.GetString("ConflictingBundle", Resources.Culture);
                }
            }

            public static string Title {
                get {
                    return ResourceManager.GetString("Title", Resources.Culture);
                }
            }

            public static string TitleFull {
                get {
                    return ResourceManager.GetString("TitleFull", Resources.Culture);
                }
            }

            public static string UnsupportedUpgrade {
                get {
                    return ResourceManager.GetString("UnsupportedUpgrade", Resources.Culture);
                }
            }

            public static string TimeOutOfSync {
                get {
                    return ResourceManager.GetString("TimeOutOfSync", Resources.Culture);
                }
            }

            public static string AgentHubUnreachable {
                get {
                    return ResourceManager.GetString("AgentHubUnreachable", Resources.Culture);
                }
            }

            public static string CheckInternetConnectivity {
                get {
                    return ResourceManager.GetString("CheckInternetConnectivity", Resources.Culture);
                }
            }

            public static string CheckInternetConnectivity_Url {
                get {
                    return ResourceManager.GetString("CheckInternetConnectivity_Url", Resources.Culture);
                }
            }

            public static string UninstallFailed {
                get {
                    return ResourceManager.GetString("UninstallFailed", Resources.Culture);
                }
            }

            public static string PrerequisitePage_CookiesDescription {
                get {
                    return ResourceManager.GetString("PrerequisitePage_CookiesDescription", Resources.Culture);
                }
            }

            public static string RegistryAccessNotAllowed {
                get {
                    return ResourceManager.GetString("RegistryAccessNotAllowed", Resources.Culture);
                }
            }

            public static string AlreadyRunning {
                get {
                    return ResourceManager.GetString("AlreadyRunning", Resources.Culture);
                }
            }

            public static string MissingHotfix {
                get {
                    return ResourceManager.GetString("MissingHotfix", Resources.Culture);
                }
            }

            public static string LaunchActionNotSupported {
                get {
                    return ResourceManager.GetString("LaunchActionNotSupported", Resources.Culture);
                }
            }

            public static string RestartPending {
                get {
                    return ResourceManager.GetString("RestartPending", Resources.Culture);
                }
            }

            public static string UnsupportedVersion {
                get {
                    return ResourceManager.GetString("UnsupportedVersion", Resources.Culture);
                }
            }

            public static string ConnectorProperties_ReconfigureRequiresQuiet {
                get {
                    return ResourceManager.GetString("ConnectorProperties_ReconfigureRequiresQuiet", Resources.Culture);
                }
            }

            public static string ConnectorProperties_SilentUsage {
                get {
                    return ResourceManager.GetString("ConnectorProperties_SilentUsage", Resources.Culture);
                }
            }

            public static string InvalidResourceLocation {
                get {
                    return ResourceManager.GetString("InvalidResourceLocation", Resources.Culture);
                }
            }

            public static string ObrotroManagedResourceLocation {
                get {
                    return ResourceManager.GetString("ObrotroManagedResourceLocation", Resources.Culture);
                }
            }

            public static string PrerequisitePage_NoValidCertificate_Url {
                get {
                    return ResourceManager.GetString("PrerequisitePage_NoValidCertificate_Url", Resources.Culture);
                }
            }

            public static string PrerequisitePage_NoValidCertificate {
                get {
                    return ResourceManager.GetString("PrerequisitePage_NoValidCertificate", Resources.Culture);
                }
            }

            public static string RecoveryTaskDescription {
                get {
                    return ResourceManager.GetString("RecoveryTaskDescription", Resources.Culture);
                }
            }

            public static string InvalidParametersFile {
                get {
                    return ResourceManager.GetString("InvalidParametersFile", Resources.Culture);
                }
            }

            public static string RemotePoshSdkInstalled {
                get {
                    return ResourceManager.GetString("RemotePoshSdkInstalled", Resources.Culture);
                }
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return _resourceManager.Value;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }

        private static ResourceManager CreateResourceManager() {
            return new global::System.Resources.ResourceManager("Obrotro.CloudServices.SetupTools.Setup.Properties.Resources", typeof(Resources).Assembly);
        }
        
        public static string ArgumentsAbsent(string arguments) {
            string result = string.Format(Culture, Resources.RawResources.ArgumentsAbsent, arguments);
            return result;
        }

        public static string ConfirmRestart {
            get {
                return Resources.RawResources.ConfirmRestart;
            }
        }
        
        public static string ConfirmUninstall(string productName)
        {
            var result = string.Format(Culture, Resources.RawResources.ConfirmUninstall, productName);
            return result;
        }

        public static string ConflictingBundle {
            get {
                return Resources.RawResources.ConflictingBundle;
            }
        }
        
        public static string Title {
            get {
                return Resources.RawResources.Title;
            }
        }
        
        public static string TitleFull(string productName)
        {
            var result = string.Format(Culture, Resources.RawResources.TitleFull, productName);
            return result;
        }

        public static string UnsupportedUpgrade {
            get {
                return Resources.RawResources.UnsupportedUpgrade;
            }
        }
        
        public static string TimeOutOfSync {
            get {
                return Resources.RawResources.TimeOutOfSync;
            }
        }
        
        public static string AgentHubUnreachable(string url)
        {
            var result = string.Format(Culture, Resources.RawResources.AgentHubUnreachable, url);
            return result;
        }

        public static string CheckInternetConnectivity {
            get {
                return Resources.RawResources.CheckInternetConnectivity;
            }
        }
        
        public static string CheckInternetConnectivity_Url {
            get {
                return Resources.RawResources.CheckInternetConnectivity_Url;
            }
        }
        
        public static string UninstallFailed {
            get {
                return Resources.RawResources.UninstallFailed;
            }
        }

        public static string PrerequisitePage_CookiesDescription {
            get {
                return Resources.RawResources.PrerequisitePage_CookiesDescription;
            }
        }
        
        public static string RegistryAccessNotAllowed {
            get {
                return Resources.RawResources.RegistryAccessNotAllowed;
            }
        }
        
        public static string AlreadyRunning(string title)
        {
            var result = string.Format(Culture, Resources.RawResources.AlreadyRunning, title);
            return result;
        }
        
        public static string MissingHotfix(string requiredHotfixes)
        {
            var result = string.Format(Culture, Resources.RawResources.MissingHotfix, requiredHotfixes);
            return result;
        }

        public static string LaunchActionNotSupported {
            get {
                return Resources.RawResources.LaunchActionNotSupported;
            }
        }
        
        public static string RestartPending {
            get {
                return Resources.RawResources.RestartPending;
            }
        }
        
        public static string UnsupportedVersion {
            get {
                return Resources.RawResources.UnsupportedVersion;
            }
        }
        
        public static string ConnectorProperties_ReconfigureRequiresQuiet {
            get {
                return Resources.RawResources.ConnectorProperties_ReconfigureRequiresQuiet;
            }
        }
        
        public static string ConnectorProperties_SilentUsage {
            get {
                return Resources.RawResources.ConnectorProperties_SilentUsage;
            }
        }
        
        public static string InvalidResourceLocation(string resourceLocationId)
        {
            var result = string.Format(Culture, Resources.RawResources.InvalidResourceLocation, resourceLocationId);
            return result;
        }

        public static string ObrotroManagedResourceLocation(string resourceLocationId)
        {
            var result = string.Format(Culture, Resources.RawResources.ObrotroManagedResourceLocation, resourceLocationId);
            return result;
        }

        public static string PrerequisitePage_NoValidCertificate_Url {
            get {
                return Resources.RawResources.PrerequisitePage_NoValidCertificate_Url;
            }
        }

        public static string PrerequisitePage_NoValidCertificate(string url)
        {
            var result = string.Format(Culture, Resources.RawResources.PrerequisitePage_NoValidCertificate, url);
            return result;
        }

        public static string RecoveryTaskDescription {
            get {
                return Resources.RawResources.RecoveryTaskDescription;
            }
        }
        
        public static string InvalidParametersFile(string filePath)
        {
            var result = string.Format(Culture, Resources.RawResources.InvalidParametersFile, filePath);
            return result;
        }

        public static string RemotePoshSdkInstalled {
            get {
                return Resources.RawResources.RemotePoshSdkInstalled;
            }
        }
    }
}
