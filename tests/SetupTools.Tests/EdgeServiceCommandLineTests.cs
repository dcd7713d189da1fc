/*
 * Feeds EdgeServiceCommandLine.Setup a switch array, the text of a parameters file and a quiet
 * flag, then reads the merged CommandLineArguments and properties. The tests fix the precedence:
 * deployment defaults, then switches, then the parameters file, and, without Reconfigure, values
 * already in the registry. They also fix the comma-separated ParamName of the
 * ArgumentNullException that a quiet install lacking required values throws. Each instance points
 * OBROTRO_REGISTRY_ROOT at its own temp folder and deletes it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.SetupTools;
using Obrotro.CloudServices.SetupTools.Setup;
using Xunit;

namespace SetupTools.Tests
{
    public class EdgeServiceCommandLineTests : IDisposable
    {
        private readonly string _registryRoot = Path.Combine(Path.GetTempPath(), "SetupTools.Tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with a fresh, empty registry
        /// folder.
        /// </summary>
        public EdgeServiceCommandLineTests()
        {
            // The registry stand-in keeps its hives under this folder.
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", _registryRoot);
        }

        public void Dispose()
        {
            // The check lets tests that never wrote to the registry finish without an error.
            if (Directory.Exists(_registryRoot))
            {
                Directory.Delete(_registryRoot, true);
            }
        }

        /// <summary>
        /// Discards every message; Log and Transaction return null.
        /// </summary>
        private sealed class NullLogger : ISetupLogger
        {
            public ILogger Log => null;
            public ITransactionContext Transaction => null;
            public void Debug(string format, params object[] args) { }
            public void Debug(string message) { }
            public void Error(string format, params object[] args) { }
            public void Error(string message) { }
            public void None(string format, params object[] args) { }
            public void None(string message) { }
            public void Information(string format, params object[] args) { }
            public void Information(string message) { }
            public void Verbose(string format, params object[] args) { }
            public void Verbose(string message) { }
        }

        /// <summary>
        /// Ignores the path and returns the text given to the constructor.
        /// </summary>
        private sealed class ParametersFile : IFileWrapper
        {
            private readonly string _text;
            public ParametersFile(string text) { _text = text; }
            public string ReadAllText(string path) => _text;
        }

        private static EdgeServiceCommandLine Parse(bool quiet, params string[] args)
        {
            var commandLine = new EdgeServiceCommandLine(new NullLogger());
            // Every parse gets the same file, which sets CustomerName to from-file and
            // InstallerMode to Remote.
            commandLine.Setup(args, new ParametersFile("{ \"CustomerName\": \"from-file\", \"InstallerMode\": \"Remote\" }"), quiet, true, DeploymentLocation.Commercial);
            return commandLine;
        }

        [Fact]
        public void QuietInstallTakesTheSwitchesOverTheDeploymentDefaultsAndTheFileOverTheSwitches()
        {
            var commandLine = Parse(true, "ClientId=client", "ClientSecret=secret", "CustomerName=from-switch", "ParametersFilePath=params.json");
            var arguments = commandLine.CommandLineArguments;

            // ServiceAddressFormat was not passed, so the commercial default fills it.
            // CustomerName from-switch loses to from-file, so the file wins over switches.
            Assert.Equal(CwsDefaults.CwsServiceUri, arguments["ServiceAddressFormat"]);
            Assert.Equal(CwsDefaults.DownloadUrl, commandLine.DownloadUrl);
            Assert.Equal("client", arguments["ClientId"]);
            Assert.Equal("from-file", arguments["CustomerName"]);
            Assert.Equal(InstallerMode.Remote, commandLine.InstallerMode);
            Assert.Equal(CwsEnvironment.Production.ToString(), arguments["Environment"]);
            Assert.Equal("http://localhost:{0}", arguments["DefaultAuthenticationRedirectUrlFormat"]);
            // A quiet install also fills in the redirect URL format, the port list and a newly
            // generated GUID edge server id.
            Assert.Equal("8080,8081,9000,9001,17500", arguments["ValidServerPorts"]);
            Assert.True(Guid.TryParse(arguments["EdgeServerId"], out _));
        }

        [Fact]
        public void StagingSwitchSelectsTheStagingEndpoints()
        {
            var arguments = Parse(false, "Staging=true").CommandLineArguments;

            // Staging=true switches the service address, the download URL and the environment name
            // together.
            Assert.Equal(CwsDefaults.StagingCwsServiceUri, arguments["ServiceAddressFormat"]);
            Assert.Equal(CwsDefaults.StagingDownloadUrl, arguments["DownloadUrl"]);
            Assert.Equal(CwsEnvironment.Staging.ToString(), arguments["Environment"]);
        }

        [Fact]
        public void QuietInstallWithoutCredentialsNamesTheMissingParameters()
        {
            var commandLine = new EdgeServiceCommandLine(new NullLogger());

            var e = Assert.Throws<ArgumentNullException>(() =>
                commandLine.Setup(new[] { "CustomerName=acme" }, new ParametersFile("{}"), true, true, DeploymentLocation.Commercial));

            // The expected ParamName lists the missing name followed by a comma.
            Assert.Equal("ClientSecret,", e.ParamName);
        }

        [Fact]
        public void ADownloadUrlAloneKeepsTheDefaultGeoAndGlobalAddresses()
        {
            // Overriding DownloadUrl alone leaves the geo and global service addresses at their
            // defaults.
            var arguments = Parse(false, "DownloadUrl=http://127.0.0.1/downloads").CommandLineArguments;

            Assert.Equal("http://127.0.0.1/downloads", arguments["DownloadUrl"]);
            Assert.Equal(CwsDefaults.GeoServiceUri, arguments["GeoServiceAddressFormat"]);
            Assert.Equal(CwsDefaults.CwsServiceUri, arguments["ServiceAddressFormatGlobal"]);
        }

        [Fact]
        public void QuietTestInstallWithoutAddressesNamesTheMissingParameters()
        {
            var commandLine = new EdgeServiceCommandLine(new NullLogger());

            var e = Assert.Throws<ArgumentNullException>(() =>
                commandLine.Setup(new[] { "Test=true", "ClientSecret=secret", "CustomerName=acme" }, new ParametersFile("{}"), true, true, DeploymentLocation.Commercial));

            // With Test=true both addresses are required; they are named in this order, each
            // followed by a comma.
            Assert.Equal("ServiceAddressFormat,DownloadUrl,", e.ParamName);
        }

        [Fact]
        public void WithoutReconfigureTheMachineSettingsAreKeptAndTheEnvironmentIsInferred()
        {
            // Values are seeded in the 64-bit view of LocalMachine, where the parser finds them
            // when Reconfigure is false.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(@"Software\Obrotro\CloudServices\AgentFoundation"))
            {
                key.SetValue("CustomerName", "acme");
                key.SetValue("EdgeServerId", "edge-1");
                key.SetValue("ServiceAddressFormatGlobal", CwsDefaults.StagingCwsServiceUri);
            }

            var arguments = Parse(false, "Reconfigure=false").CommandLineArguments;

            Assert.Equal("acme", arguments["CustomerName"]);
            Assert.Equal("edge-1", arguments["EdgeServerId"]);
            // Environment is inferred as Staging because the stored global address equals the
            // staging service URI, while ServiceAddressFormat still takes the commercial default.
            Assert.Equal(CwsEnvironment.Staging.ToString(), arguments["Environment"]);
            Assert.Equal(CwsDefaults.CwsServiceUri, arguments["ServiceAddressFormat"]);
            // Without reconfiguring, the redirect URL format is not added at all.
            Assert.False(arguments.ContainsKey("DefaultAuthenticationRedirectUrlFormat"));
        }
    }
}
