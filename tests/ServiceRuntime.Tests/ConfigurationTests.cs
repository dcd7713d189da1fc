/*
 * Tests ServiceConfiguration against the role and app settings of the test environment. The tests
 * cover service names and keys, values read from environment variables, objects filled from the
 * settings of their type, routes built from a template, and fallbacks for malformed or negative
 * values. Environment variables set here are process-wide, so the tests that change one can affect
 * later tests.
 */
using System;
using Obrotro.CloudServices.ServiceRuntime.Configuration;
using Obrotro.CloudServices.ServiceRuntime.Routing;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class ConfigurationTests
    {
        public class RetrySettings
        {
            public int Count { get; set; }

            public TimeSpan Delay { get; set; }

            /// <summary>
            /// Mode starts as "linear", the value the test still expects after Create.
            /// </summary>
            public string Mode { get; set; } = "linear";
        }

        [Fact]
        public void Settings_come_from_the_role_then_from_app_settings()
        {
            // Set before the read and never cleared, so it stays for later tests in the process.
            Environment.SetEnvironmentVariable("Obrotro.WorkspaceServices.MailClient.ApiUser", "mailer");

            Assert.Equal("Trust", ServiceConfiguration.Instance.GetServiceName());
            Assert.Equal("trust-key", ServiceConfiguration.Instance.GetServiceKey());
            Assert.Equal("mailer", ServiceConfiguration.GetMailClientApiUser());
            Assert.Null(ServiceConfiguration.GetMailClientApiKey());
        }

        [Fact]
        public void Create_fills_an_object_from_the_settings_of_its_type()
        {
            // Count 4 and a 2 s Delay come from the settings for this type; Mode keeps its initial
            // value.
            var settings = ServiceConfiguration.Instance.Resolver.Create<RetrySettings>();

            Assert.Equal(4, settings.Count);
            Assert.Equal(TimeSpan.FromSeconds(2), settings.Delay);
            Assert.Equal("linear", settings.Mode);
        }

        [Fact]
        public void Routing_builds_service_uris_from_the_template()
        {
            var routing = ServiceRouting.Create(ServiceConfiguration.Instance.Resolver, "acme");

            // The route puts the region into the host, "trust-eastus", and appends customer "acme"
            // and the path; the multi-geo URI has no region and no path.
            Assert.Equal(new Uri("https://trust-eastus.cloud.example/acme/api/keys"), routing.GetRoute("trust", "api/keys"));
            Assert.Equal(new Uri("https://trust.cloud.example/acme"), routing.GetMultiGeoServiceUri("trust"));
        }

        [Fact]
        public void A_malformed_break_duration_gives_the_default()
        {
            // "ten minutes" does not parse as a duration, so the resolver falls back to 1 minute.
            Environment.SetEnvironmentVariable("Obrotro.WorkspaceServices.Resiliency.BreakDuration", "ten minutes");
            try
            {
                Assert.Equal(TimeSpan.FromMinutes(1), ServiceConfiguration.Instance.Resolver.GetResiliencyBreakDuration());
            }
            finally
            {
                // Cleared in finally so a failing assertion does not leave the malformed value for
                // other tests.
                Environment.SetEnvironmentVariable("Obrotro.WorkspaceServices.Resiliency.BreakDuration", null);
            }
        }

        [Fact]
        public void A_negative_throttle_limit_means_no_limit()
        {
            // long.MaxValue stands for no limit, which is what a negative configured limit is
            // expected to turn into.
            Assert.Equal(long.MaxValue, ServiceConfiguration.Instance.Resolver.GetThrottleMaxRequests());
        }
    }
}
