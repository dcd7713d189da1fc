using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.CloudServices.AgentHub.Api.Properties
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "5.0.0.0")]
    [DebuggerNonUserCode]
    internal sealed class Resources
    {
        static Resources()
        {
            _resourceManager =
                new ResourceManager("Obrotro.CloudServices.AgentHub.Api.Properties.Resources", typeof(Resources).Assembly);
        }

        private Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager => _resourceManager;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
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
        ///   A strongly-typed resource class with static properties for resource lookups.
        /// </summary>
        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "5.0.0.0")]
        [DebuggerNonUserCode]
        public sealed class RawResources
        {
            private RawResources()
            {
            }

            public static string InvalidEnumField => ResourceManager.GetString("InvalidEnumField", Culture);

            public static string InvalidGuidProperty => ResourceManager.GetString("InvalidGuidProperty", Culture);
        }

        private static ResourceManager _resourceManager;
        private static CultureInfo _culture;
    }
}
