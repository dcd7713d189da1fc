/*
 * Builds the service context for the role described in TestEnvironment's role file. It then checks
 * that telemetry initialized through the active Application Insights configuration picks up the
 * instrumentation key, role name and service tags from those settings.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime;
using Obrotro.CloudServices.ServiceRuntime.Context;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class ServiceContextTests
    {
        [Fact]
        public void The_service_context_tags_telemetry_with_the_role_and_service_instance()
        {
            Role.Instance.ServiceRoleResolverType = typeof(CloudServiceRole);
            ServiceContext.Create(new NullLogger());

            var telemetry = new EventTelemetry("customer-created");
            new TelemetryClient(TelemetryConfiguration.Active).Initialize(telemetry);

            Assert.Equal("00000000-0000-0000-0000-000000000001", TelemetryConfiguration.Active.InstrumentationKey);
            Assert.Equal("WebRole", telemetry.Context.Cloud.RoleName);
            // The expected values follow the role settings: the lower-case AppInsights service
            // name trust, and trust_IN_0, which pairs it with the instance suffix of WebRole_IN_0.
            Assert.Equal("trust", telemetry.Properties["_ObrotroCloud.ServiceName"]);
            Assert.Equal("trust_IN_0", telemetry.Properties["_ObrotroCloud.ServiceInstance"]);
        }
    }
}
