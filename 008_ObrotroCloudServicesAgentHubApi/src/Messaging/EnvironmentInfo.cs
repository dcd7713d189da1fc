namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    /// <summary>
    /// Machine environment information. 
    /// </summary>
    public sealed class EnvironmentInfo
    {
        /// <summary>
        /// Whether Local Host Cache is enabled or not.
        /// </summary>
        public bool LhcEnabled { get; set; }

        internal static EnvironmentInfo Sample => new EnvironmentInfo
        {
            LhcEnabled = false
        };
    }
}
