namespace Obrotro.CloudServices.SetupTools.Properties
{
    using System;
    using System.Resources;

    /// <summary>
    /// Strings of the shared setup-tools library, read from Resources.resx; entries with placeholders are exposed as methods.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources
    {
        static global::System.Lazy<global::System.Resources.ResourceManager> _resourceManager = new global::System.Lazy<global::System.Resources.ResourceManager>(CreateResourceManager);

        static global::System.Globalization.CultureInfo _culture;

        private Resources() {
        }

        public sealed class RawResources {

            private RawResources() {
            }

            public static string SharedProperties_HostNotFound {
                get {
                    return ResourceManager.GetString("SharedProperties_HostNotFound", Resources.Culture);
                }
            }

            public static string SharedProperties_FileNotFound {
                get {
                    return ResourceManager.GetString("SharedProperties_FileNotFound", Resources.Culture);
                }
            }

            public static string SharedProperties_InvalidLockState {
                get {
                    return ResourceManager.GetString("SharedProperties_InvalidLockState", Resources.Culture);
                }
            }

            public static string SharedProperties_TimedOutWaitingForFile {
                get {
                    return ResourceManager.GetString("SharedProperties_TimedOutWaitingForFile", Resources.Culture);
                }
            }
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return _resourceManager.Value;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }

        private static ResourceManager CreateResourceManager() {
            return new global::System.Resources.ResourceManager("Obrotro.CloudServices.SetupTools.Properties.Resources", typeof(Resources).Assembly);
        }

        public static string SharedProperties_HostNotFound(string name)
        {
            return string.Format(Culture, Resources.RawResources.SharedProperties_HostNotFound, name);
        }

        public static string SharedProperties_FileNotFound(string name)
        {
            return string.Format(Culture, Resources.RawResources.SharedProperties_FileNotFound, name);
        }

        public static string SharedProperties_InvalidLockState {
            get {
                return Resources.RawResources.SharedProperties_InvalidLockState;
            }
        }

        public static string SharedProperties_TimedOutWaitingForFile {
            get {
                return Resources.RawResources.SharedProperties_TimedOutWaitingForFile;
            }
        }
    }
}
