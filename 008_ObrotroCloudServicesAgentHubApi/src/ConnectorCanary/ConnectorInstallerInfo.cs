/*
 * Versions of the three installer parts of a connector: prerequisites, bootstrapper and
 * components, kept as strings. Sample fills them with placeholder version strings.
 */
namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorInstallerInfo
    {
        public string PreRequisiteVersion { get; set; }
        public string BootstrapperVersion { get; set; }
        public string ComponentsVersion { get; set; }

        internal static ConnectorInstallerInfo Sample => new ConnectorInstallerInfo
        {
            PreRequisiteVersion = "1.0.0.0",
            BootstrapperVersion = "2.0.0.0",
            ComponentsVersion = "3.0.0.0",
        };
    }
}
