using Obrotro.CloudServices.ServiceRuntime.Configuration;

namespace Obrotro.CloudServices.ServiceRuntime.Analytics
{
    /// <summary>
    /// Reads analytics settings from ServiceConfiguration.Instance on every access, so a changed
    /// setting is picked up without restarting.
    /// </summary>
    static internal class AnalyticsConfiguration
    {
        private const string TrackingIdSetting = "Obrotro.WorkspaceServices.Analytics.TrackingId";
        private const string ClientIdSetting = "Obrotro.WorkspaceServices.Analytics.ClientId";
        private const string DebugSetting = "Obrotro.WorkspaceServices.Analytics.Debug";

        /// <summary>
        /// Gets the tracking Identifier. The TrackingId identifies a particular property to which the hit will be sent.
        /// </summary>
        /// <value>
        /// The tracking identifier.
        /// </value>
        public static string TrackingId => ServiceConfiguration.Instance.GetSetting(TrackingIdSetting);

        /// <summary>
        /// Gets the client identifier.The ClientId anonymously identifies a particular user, device, or browser instance. 
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        public static string ClientId => ServiceConfiguration.Instance.GetSetting(ClientIdSetting);

        /// <summary>
        /// Gets a value indicating whether to enable debug mode. 
        /// The option is used to test events made by the SDK: the google collect api validate the format of the event, but does not collect the actual event.
        /// </summary>
        /// <value>
        /// <c>true</c> if debug mode is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool Debug => GetBooleanSetting(DebugSetting, false);

        /// <summary>
        /// A missing or unparsable value, such as "yes", falls back to defaultValue, which keeps
        /// debug mode off unless the setting is exactly true or false.
        /// </summary>
        private static bool GetBooleanSetting(string settingName, bool defaultValue)
        {
            bool value;

            // bool.TryParse ignores case, so "TRUE" and "True" both parse.
            return bool.TryParse(ServiceConfiguration.Instance.GetSetting(settingName), out value) ? value : defaultValue;
        }
    }
}
