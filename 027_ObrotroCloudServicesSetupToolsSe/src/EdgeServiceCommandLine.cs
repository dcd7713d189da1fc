/*
 * Builds the key/value settings for an edge service install from switches, an optional JSON
 * parameters file, registry values and built-in defaults for production, staging or test. Setup is
 * the entry point: if a demo registry key exists it only reads a fixed set of values from that
 * key; otherwise ParseCommandLineArguments parses the switches, reads the file, sets the public
 * mode flags and picks one default set. A run without reconfiguration keeps the values already
 * stored in the registry and fills only the missing keys from the defaults. A reconfiguring
 * install layers file and switch values over the defaults and, in quiet mode, demands a fixed list
 * of keys. Where a setting exists in both sources, the file value takes precedence over the
 * matching switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obrotro.CloudServices.SetupTools.Common;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Results are read through the properties after Setup runs; before that CommandLineArguments
    /// is empty, Configure is true and the other flags are false.
    /// </summary>
    public sealed class EdgeServiceCommandLine
    {
        /// <summary>
        /// Used only for informational messages: keys filled from defaults, the resolved
        /// environment and registry read failures.
        /// </summary>
        private readonly ISetupLogger _logger;
        public EdgeServiceCommandLine(ISetupLogger logger)
        {
            _logger = logger;
            CommandLineArguments = new Dictionary<string, string>();
            // Starts true, so a demo-mode run, which never parses switches, still reports
            // Configure as true.
            Configure = true;
        }

        /// <summary>
        /// Replaced as a whole by each Setup call, never merged with an earlier result.
        /// </summary>
        public IDictionary<string, string> CommandLineArguments
        {
            get;
            private set;
        }

        public bool Configure
        {
            get;
            private set;
        }

        public bool Staging
        {
            get;
            private set;
        }

        public bool Test
        {
            get;
            private set;
        }

        /// <summary>
        /// Within this class it is assigned only on a reconfiguring install, from the final
        /// ServiceAddressFormat entry; other paths leave it as it was.
        /// </summary>
        public string GalnozoServiceFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Set at the same point and under the same rule as GalnozoServiceFormat, from the final
        /// DownloadUrl entry.
        /// </summary>
        public string DownloadUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed without regard to case from the file value, else the switch; a name that does not
        /// parse falls back to InstallerMode.Default.
        /// </summary>
        public InstallerMode InstallerMode
        {
            get;
            set;
        }

        public bool ActiveDirectoryConfigTest
        {
            get;
            private set;
        }

        public bool StrictConnnectivityTests
        {
            get;
            private set;
        }

        public bool DisableMaintenance
        {
            get;
            private set;
        }

        public bool DisableComponentsUninstall
        {
            get;
            private set;
        }

        public bool NewUpgrade
        {
            get;
            private set;
        }

        /// <summary>
        /// This method is used to create a Dictionary of Command line parameters passed to edge service installer.
        /// </summary>
        /// <param name="commandLineArgs">Command line parameters provided to GALNOZO installer bootstrap</param>
        /// <param name="fileWrapper">Used to read the parameters file</param>
        /// <param name="quietMode">Parameter contains whether its a quiet install or normal install</param>
        /// <param name="install">Install or Uninstall bool parameter</param>
        /// <param name="deploymentLocation">Deployment location</param>
        public void Setup(IEnumerable<string> commandLineArgs, IFileWrapper fileWrapper, bool quietMode, bool install, DeploymentLocation deploymentLocation)
        {
            // Demo detection runs before any parsing, so in demo mode the switches and file are
            // never read and none of the flag properties change.
            CommandLineArguments = DemoMode() ? GetDemoArgumentsFromRegistry() : ParseCommandLineArguments(commandLineArgs, fileWrapper, quietMode, install, deploymentLocation);
        }

        private IDictionary<string, string> ParseCommandLineArguments(IEnumerable<string> commandLineArgs, IFileWrapper fileWrapper, bool quietMode, bool install, DeploymentLocation deploymentLocation)
        {
            // Supplies the URIs and client ids that the default builders and ValidateEnvironment
            // compare against.
            var deploymentParameters = CwsDefaults.GetDeploymentParameters(deploymentLocation);

            // An empty instance stands in when no file is given, so every file-side value is null
            // and each ?? chain below falls through to the switch.
            var parameters = new JsonParams();
            var commandLineArguments = new CommandLineParams();
            // The parser fills the private setters of commandLineArguments from the raw switch
            // strings.
            CommandLineParser.Parse(commandLineArguments, commandLineArgs);

            // A blank or whitespace-only path means no file, not an error.
            if (!string.IsNullOrWhiteSpace(commandLineArguments.ParametersFilePath))
            {
                try
                {
                    // Any failure here, whether the file cannot be read or the JSON is malformed,
                    // is rethrown below as InvalidDataException naming the path, with the original
                    // exception as inner.
                    parameters = JsonConvert.DeserializeObject<JsonParams>(fileWrapper.ReadAllText(commandLineArguments.ParametersFilePath));
                }
                catch (Exception e)
                {
                    throw new InvalidDataException(Properties.Resources.InvalidParametersFile(commandLineArguments.ParametersFilePath), e);
                }
            }

            // A non-null file value wins even when it is false: a file with "Staging": false and
            // the switch Staging=true give Staging false. Only when both are absent does the
            // literal default apply.
            Configure = parameters.Reconfigure ?? commandLineArguments.Reconfigure ?? true;
            Staging = parameters.Staging ?? commandLineArguments.Staging ?? false;
            Test = parameters.Test ?? commandLineArguments.Test ?? false;

            // The literal "Default" is parsed when neither source names a mode, and the match
            // ignores case.
            if(Enum.TryParse<InstallerMode>(parameters.InstallerMode ?? commandLineArguments.InstallerMode ?? "Default", true, out InstallerMode installerMode))
            {
                InstallerMode = installerMode;
            }
            else
            {
                InstallerMode = InstallerMode.Default;
            }
            // The file key is ActiveDirectoryConfigTests and the switch uses the same name, while
            // the property drops the final s.
            ActiveDirectoryConfigTest = parameters.ActiveDirectoryConfigTest ?? commandLineArguments.ActiveDirectoryConfigTest ?? false;
            StrictConnnectivityTests = parameters.StrictConnectivityTests ?? commandLineArguments.StrictConnectivityTests ?? false;
            DisableMaintenance = parameters.DisableMaintenance ?? commandLineArguments.DisableMaintenance ?? false;
            DisableComponentsUninstall = parameters.DisableComponentsUninstall ?? commandLineArguments.DisableComponentsUninstall ?? false;
            NewUpgrade = parameters.NewUpgrade ?? commandLineArguments.NewUpgrade ?? false;

            // Staging is checked first, so Staging and Test both true select the staging defaults;
            // neither true selects production.
            var defaultDictionary = Staging
                                    ? GetDefaultStagingArguments(deploymentParameters)
                                    : (Test ? GetDefaultTestArguments(deploymentParameters) : GetDefaultProductionArguments(deploymentParameters));

            // A run without reconfiguration keeps the stored registry values and treats the
            // defaults only as a fallback.
            if(!Configure)
            {
                var registryArguments = GetArgumentsFromRegistry();

                // This runs before the merge so that an Environment deduced from a stored
                // ServiceAddressFormatGlobal is not replaced by the Environment of the chosen
                // defaults, which the merge would add for a missing key.
                ValidateEnvironment(registryArguments, deploymentParameters);

                var dictionaryKeys = registryArguments.Keys;
                // Except yields only the default keys absent from the registry result: stored
                // CustomerName and DownloadUrl values stay, and a missing ClientId comes from the
                // defaults and is logged.
                foreach(var key in defaultDictionary.Keys.Except(dictionaryKeys))
                {
                    _logger.Information($"Replacing missing key={key} with value={defaultDictionary[key]}");
                    registryArguments[key] = defaultDictionary[key];
                }

                // This path returns before the redirect format and ValidServerPorts entries below
                // are added.
                return registryArguments;
            }

            // A composite format string with one placeholder, written on every reconfiguring run
            // whatever the sources say.
            defaultDictionary["DefaultAuthenticationRedirectUrlFormat"] = "http://localhost:{0}";
            // File value, then switch, then the fixed comma-separated list; the value is stored as
            // given, not split or checked.
            defaultDictionary["ValidServerPorts"] =
                parameters.ValidServerPorts
                            ?? commandLineArguments.ValidServerPorts
                            ?? "8080,8081,9000,9001,17500";
            // Reaching this line means Configure is true, so the branch turns on install alone.
            if(install && Configure)
            {
                return ParseInstallCommandLineArguments(commandLineArguments, parameters, defaultDictionary, quietMode);
            }
            else
            {
                // An uninstall returns no settings at all.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Layers file and switch values over the chosen defaults, fills the derived address keys,
        /// syncs two public properties and, in quiet mode, checks the required keys.
        /// </summary>
        private IDictionary<string, string> ParseInstallCommandLineArguments(CommandLineParams commandLineArguments, JsonParams parameters, IDictionary<string, string> defaultDictionary, bool quietMode)
        {
            // Not a copy: every change below also mutates the dictionary the caller passed in.
            var returnedRegistryArgs = defaultDictionary;

            // The key is written only when either source says true, and then the file value is
            // used whenever it is present. A switch of true with a file value of false stores
            // "False"; both absent or both false leave no key.
            if(commandLineArguments.AcceptTermsOfService.GetValueOrDefault() || parameters.AcceptTermsOfService.GetValueOrDefault())
            {
                returnedRegistryArgs["AcceptTermsOfService"] = parameters.AcceptTermsOfService.HasValue ? parameters.AcceptTermsOfService.ToString() : commandLineArguments.AcceptTermsOfService.ToString();
            }

            // IsNullOrEmpty is used here, unlike the checks below, so a whitespace-only value
            // still counts as given.
            var connectAsService = !string.IsNullOrEmpty(commandLineArguments.ServiceAddressFormat) ||
                    !string.IsNullOrEmpty(commandLineArguments.DownloadUrl) ||
                    !string.IsNullOrEmpty(parameters.ServiceAddressFormat) ||
                    !string.IsNullOrEmpty(parameters.DownloadUrl);

            // The file value wins when it is not blank; otherwise the default
            // ServiceAddressFormat, if any, is overwritten by the switch.
            if(!string.IsNullOrWhiteSpace(commandLineArguments.ServiceAddressFormat) ||
               !string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat))
            {
                returnedRegistryArgs["ServiceAddressFormat"] = !string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat)
                                                               ? parameters.ServiceAddressFormat
                                                               : commandLineArguments.ServiceAddressFormat;
            }

            // Falls through three sources: an explicit file value, an explicit switch, then a copy
            // of the ServiceAddressFormat chosen above. If ServiceAddressFormat=X is the only
            // address given, ServiceAddressFormat, GeoServiceAddressFormat and
            // ServiceAddressFormatGlobal all become X. If none applies, the default entry stays.
            if (!string.IsNullOrWhiteSpace(parameters.GeoServiceAddressFormat))
            {
                returnedRegistryArgs["GeoServiceAddressFormat"] = parameters.GeoServiceAddressFormat;
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.GeoServiceAddressFormat))
            {
                returnedRegistryArgs["GeoServiceAddressFormat"] = commandLineArguments.GeoServiceAddressFormat;
            }
            else if (connectAsService && (!string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat) || !string.IsNullOrWhiteSpace(commandLineArguments.ServiceAddressFormat)))
            {
                returnedRegistryArgs["GeoServiceAddressFormat"] = !string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat)
                                                               ? parameters.ServiceAddressFormat
                                                               : commandLineArguments.ServiceAddressFormat;
            }

            // Same three-step fallback as GeoServiceAddressFormat, ending in a copy of
            // ServiceAddressFormat.
            if (!string.IsNullOrWhiteSpace(parameters.ServiceAddressFormatGlobal))
            {
                returnedRegistryArgs["ServiceAddressFormatGlobal"] = parameters.ServiceAddressFormatGlobal;
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.ServiceAddressFormatGlobal))
            {
                returnedRegistryArgs["ServiceAddressFormatGlobal"] = commandLineArguments.ServiceAddressFormatGlobal;
            }
            else if (connectAsService && (!string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat) || !string.IsNullOrWhiteSpace(commandLineArguments.ServiceAddressFormat)))
            {
                returnedRegistryArgs["ServiceAddressFormatGlobal"] = !string.IsNullOrWhiteSpace(parameters.ServiceAddressFormat)
                                                               ? parameters.ServiceAddressFormat
                                                               : commandLineArguments.ServiceAddressFormat;
            }

            // These two keys come only from switches and are written together, and only when both
            // are non-blank and a service address or download URL was given.
            if (connectAsService && !string.IsNullOrWhiteSpace(commandLineArguments.BranchIntegrationServiceAddressFormat) &&
                !string.IsNullOrWhiteSpace(commandLineArguments.BranchIntegrationServices))
            {
                returnedRegistryArgs["BranchIntegrationServiceAddressFormat"] = commandLineArguments.BranchIntegrationServiceAddressFormat;
                returnedRegistryArgs["BranchIntegrationServices"] = commandLineArguments.BranchIntegrationServices;
            }
            
            // Overwrites the default client id from the chosen environment when a value is
            // supplied.
            if (!string.IsNullOrWhiteSpace(parameters.ClientId))
            {
                returnedRegistryArgs["ClientId"] = parameters.ClientId;
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.ClientId))
            {
                returnedRegistryArgs["ClientId"] = commandLineArguments.ClientId;
            }
            
            if (!string.IsNullOrWhiteSpace(parameters.DownloadUrl))
            {
                returnedRegistryArgs["DownloadUrl"] = parameters.DownloadUrl;
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.DownloadUrl))
            {
                returnedRegistryArgs["DownloadUrl"] = commandLineArguments.DownloadUrl;
            }

            // Add is used because none of the default dictionaries has this key; if one did, Add
            // would throw ArgumentException.
            if (!string.IsNullOrWhiteSpace(parameters.ClientSecret))
            {
                returnedRegistryArgs.Add("ClientSecret", parameters.ClientSecret);
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.ClientSecret))
            {
                returnedRegistryArgs.Add("ClientSecret", commandLineArguments.ClientSecret);
            }
            
            // Same Add rule as ClientSecret; the file may also supply this value under the alias
            // Customer.
            if (!string.IsNullOrWhiteSpace(parameters.CustomerName))
            {
                returnedRegistryArgs.Add("CustomerName", parameters.CustomerName);
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.CustomerName))
            {
                returnedRegistryArgs.Add("CustomerName", commandLineArguments.CustomerName);
            }

            // Same Add rule; the file alias ResourceLocationId and the switch short name fill the
            // same value.
            if (!string.IsNullOrWhiteSpace(parameters.Location))
            {
                returnedRegistryArgs.Add("Location", parameters.Location);
            }
            else if (!string.IsNullOrWhiteSpace(commandLineArguments.Location))
            {
                returnedRegistryArgs.Add("Location", commandLineArguments.Location);
            }

            // All three proxy keys are absent from every default set, so RetrieveParameterValue
            // can use Add.
            RetrieveParameterValue(returnedRegistryArgs, "ProxyAddress", parameters.ProxyAddress, commandLineArguments.ProxyAddress);
            RetrieveParameterValue(returnedRegistryArgs, "ProxyBypassList", parameters.ProxyBypassList, commandLineArguments.ProxyBypassList);
            RetrieveParameterValue(returnedRegistryArgs, "ProxyOverride", parameters.ProxyOverride, commandLineArguments.ProxyOverride);

            // We need to make sure we replace scheme://authority from the AuthorizeUri with the one from the Authentication Uri
            if (!string.IsNullOrWhiteSpace(parameters.AuthenticationUri) || !string.IsNullOrWhiteSpace(commandLineArguments.AuthenticationUri))
            {
                // When both sources give an authentication URI, the file's is used.
                var authnUri = !string.IsNullOrWhiteSpace(parameters.AuthenticationUri) ? parameters.AuthenticationUri :
                         commandLineArguments.AuthenticationUri;

                // A missing or null AuthorizeUri makes the authentication URI its own source of
                // path and query, so the result is that URI as is.
                var authorizeUriString = returnedRegistryArgs.ContainsKey("AuthorizeUri") ? returnedRegistryArgs["AuthorizeUri"] : null;
                var uriToUse = authorizeUriString ?? authnUri;
                // UriBuilder throws UriFormatException for a string it cannot parse, and nothing
                // here catches it.
                var originalUri = new UriBuilder(uriToUse);

                // Scheme, host and port come from the authentication URI; path and query come from
                // the authorize URI. An authorize URI on host A with path /p and an authentication
                // URI on host B give host B with path /p.
                var updatedUri = new UriBuilder(authnUri)
                {
                    Path = originalUri.Path,
                    Query = originalUri.Query,
                };

                returnedRegistryArgs["AuthorizeUri"] = updatedUri.Uri.AbsoluteUri;
            }

            // Both keys come from the defaults for Staging and production, but the Test defaults
            // set neither, so a Test install without them on the switches or in the file leaves
            // these null here, and the quiet-mode check lists them.
            DownloadUrl = returnedRegistryArgs.TryGetValue("DownloadUrl", out var downloadUrl) ? downloadUrl : null;
            GalnozoServiceFormat = returnedRegistryArgs.TryGetValue("ServiceAddressFormat", out var serviceAddressFormat) ? serviceAddressFormat : null;

            // Required keys are checked after the defaults were merged, so production and staging
            // defaults already cover ServiceAddressFormat, ClientId and DownloadUrl. ClientSecret
            // and CustomerName must come from the file or switches.
            if (quietMode)
            {
                var requiredRegistryArguments = new List<string>
                {
                    "ServiceAddressFormat",
                    "ClientId",
                    "ClientSecret",
                    "CustomerName",
                    "DownloadUrl"
                };

                var stringBuild = new StringBuilder();
                // Keys missing from the result are collected in list order, each followed by a
                // comma.
                foreach (var requiredCommandLineArgument in requiredRegistryArguments.Where(requiredCommandLineArgument => !returnedRegistryArgs.ContainsKey(requiredCommandLineArgument)))
                {
                    stringBuild.Append(requiredCommandLineArgument + ",");
                }

                // A production quiet install given neither a secret nor a customer name builds
                // "ClientSecret,CustomerName,", trailing comma included, and throws with that
                // text.
                if(!string.IsNullOrEmpty(stringBuild.ToString()))
                {
                    throw new ArgumentNullException(stringBuild.ToString(), Properties.Resources.ArgumentsAbsent(stringBuild.ToString()));
                }
            }

            return returnedRegistryArgs;
        }

        /// <summary>
        /// Writes one key from the first non-blank value, the file before the switch; if both are
        /// blank the key is not written. Add throws if the key is already present.
        /// </summary>
        private static void RetrieveParameterValue(IDictionary<string, string> returnedRegistryArgs, string parameterName, string valueFromJson, string valueFromCmdLine)
        {
            if (!string.IsNullOrWhiteSpace(valueFromJson))
            {
                returnedRegistryArgs.Add(parameterName, valueFromJson);
            }
            else if (!string.IsNullOrWhiteSpace(valueFromCmdLine))
            {
                returnedRegistryArgs.Add(parameterName, valueFromCmdLine);
            }
        }

        /// <summary>
        /// Demo mode reads client, customer and address values from the demo key; nothing from
        /// switches or defaults is added.
        /// </summary>
        private IDictionary<string, string> GetDemoArgumentsFromRegistry()
        {
            var demoArguments = new List<string>
                {
                              "ClientId",
                              "ClientSecret",
                              "CustomerName",
                              "ServiceAddressFormat",
                              "ServiceAddressFormatGlobal",
                              "GeoServiceAddressFormat",
                              "DownloadUrl"
                };

            return GetArgumentsFromRegistry(RegistryLocation.Demo, demoArguments);
        }
        
        /// <summary>
        /// On runs without reconfiguration these stored values replace the defaults for the same
        /// keys.
        /// </summary>
        private IDictionary<string, string> GetArgumentsFromRegistry()
        {
            var registryArguments = new List<string>
            {
                "EncryptedAuthenticationPrivateKey",
                "AuthenticationPrivateKey",
                "CustomerName",
                "ServiceAddressFormat",
                "ServiceAddressFormatGlobal",
                "BranchIntegrationServiceAddressFormat",
                "BranchIntegrationServices",
                "DownloadUrl",
                "EdgeServerId",
                "ServiceProfileName",
                "CustomerOrgId",
                "Environment",
            };

            return GetArgumentsFromRegistry(RegistryLocation.AgentFoundation, registryArguments);
        }
        /// <summary>
        /// Leaves an existing Environment untouched. Otherwise it derives one from
        /// ServiceAddressFormatGlobal by exact case-insensitive comparison: a match with
        /// CwsServiceUri gives Production, a match with StagingCwsServiceUri gives Staging, and any
        /// other value gives Test. With neither key present nothing is written, and the merge in
        /// ParseCommandLineArguments later supplies the default Environment.
        /// </summary>
        private void ValidateEnvironment(IDictionary<string, string> registryArguments, GalnozoDeploymentParameters deploymentParameters)
        {
            if (registryArguments.ContainsKey("Environment"))
            {
                return;
            }
            else if (registryArguments.ContainsKey("ServiceAddressFormatGlobal"))
            {
                var globalRegion = registryArguments["ServiceAddressFormatGlobal"];
                // Test is the fallback whenever the stored address matches neither known URI.
                var cwsEnvironment = CwsEnvironment.Test;

                if (globalRegion.Equals(deploymentParameters.CwsServiceUri, StringComparison.OrdinalIgnoreCase))
                {
                    cwsEnvironment = CwsEnvironment.Production;
                }
                else if (globalRegion.Equals(deploymentParameters.StagingCwsServiceUri, StringComparison.OrdinalIgnoreCase))
                {
                    cwsEnvironment = CwsEnvironment.Staging;
                }

                _logger.Information($"Resolving environment to {cwsEnvironment}, service address format global is {globalRegion}");
                registryArguments["Environment"] = cwsEnvironment.ToString();
            }
        }
        /// <summary>
        /// ServiceAddressFormat and ServiceAddressFormatGlobal both hold StagingCwsServiceUri, the
        /// value ValidateEnvironment compares against to recognize staging.
        /// </summary>
        private static IDictionary<string, string> GetDefaultStagingArguments(GalnozoDeploymentParameters deploymentParameters)
        {
            var stagingArguments = new Dictionary<string, string>
            {
                { "ServiceAddressFormat", deploymentParameters.StagingCwsServiceUri },
                { "GeoServiceAddressFormat", deploymentParameters.StagingGeoServiceUri },
                { "ServiceAddressFormatGlobal", deploymentParameters.StagingCwsServiceUri },
                { "DownloadUrl", deploymentParameters.StagingDownloadUrl },
                { "ClientId", deploymentParameters.StagingAthenaClientId },
                { "EdgeServerId", SystemRegistry.GetOrCreateEdgeServerId() },
                { "AuthorizeScope", deploymentParameters.AthenaAuthorizeScope },
                { "AuthorizeUri", deploymentParameters.StagingAthenaAuthorizeUri },
                { "Environment", CwsEnvironment.Staging.ToString()},
            };

            return stagingArguments;
        }

        /// <summary>
        /// Unlike the other two sets, this one has no ServiceAddressFormat, GeoServiceAddressFormat
        /// or DownloadUrl, and it reads ServiceAddressFormatGlobal through SystemRegistry instead
        /// of the deployment parameters.
        /// </summary>
        private static IDictionary<string, string> GetDefaultTestArguments(GalnozoDeploymentParameters deploymentParameters)
        {
            var testArguments = new Dictionary<string, string>
            {
                { "ServiceAddressFormatGlobal", SystemRegistry.GetServiceAddressFormat() },
                { "ClientId", deploymentParameters.TestAthenaClientId },
                { "EdgeServerId", SystemRegistry.GetOrCreateEdgeServerId() },
                { "AuthorizeScope", deploymentParameters.AthenaAuthorizeScope },
                { "AuthorizeUri", deploymentParameters.TestAthenaAuthorizeUri },
                { "Environment", CwsEnvironment.Test.ToString()},
            };

            return testArguments;
        }

        /// <summary>
        /// Mirrors the staging set with the production URIs and client id; the shared
        /// AuthorizeScope is the same in every environment.
        /// </summary>
        private static IDictionary<string, string> GetDefaultProductionArguments(GalnozoDeploymentParameters deploymentParameters)
        {
            var productionArguments = new Dictionary<string, string>
            {
                { "ServiceAddressFormat", deploymentParameters.CwsServiceUri },
                { "GeoServiceAddressFormat", deploymentParameters.GeoServiceUri },
                { "ServiceAddressFormatGlobal", deploymentParameters.CwsServiceUri },
                { "DownloadUrl", deploymentParameters.DownloadUrl },
                { "ClientId", deploymentParameters.AthenaClientId },
                { "EdgeServerId", SystemRegistry.GetOrCreateEdgeServerId() },
                { "AuthorizeScope", deploymentParameters.AthenaAuthorizeScope },
                { "AuthorizeUri", deploymentParameters.AthenaAuthorizeUri },
                { "Environment", CwsEnvironment.Production.ToString()}
            };

            return productionArguments;
        }
        /// <summary>
        /// Returns only the requested names that have a non-empty string value. A missing key
        /// yields an empty dictionary, and failures are logged and swallowed: one unreadable value
        /// is skipped, while a failure to open the key returns an empty result.
        /// </summary>
        private IDictionary<string, string> GetArgumentsFromRegistry(RegistryLocation keyPath, IEnumerable<string> registryArguments)
        {
            var returnArguments = new Dictionary<string, string>();

            try
            {
                using (var key = SystemRegistry.OpenRegistryKey(keyPath))
                {
                    if (key == null)
                    {
                        return returnArguments;
                    }

                    foreach (var registryArgument in registryArguments)
                    {
                        try
                        {
                            // A missing value yields the empty default, and a value that is not a
                            // string becomes null through the as cast; both are then skipped.
                            var stringVal = key.GetValue(registryArgument, string.Empty) as string;

                            // ServiceProfileName is always added, as an empty string when absent,
                            // so a later merge never fills it from defaults.
                            if (!string.IsNullOrEmpty(stringVal) || registryArgument == "ServiceProfileName")
                            {
                                returnArguments.Add(registryArgument, stringVal ?? string.Empty);
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Information($"Cannot find value {registryArgument} in registry key {keyPath}. : {e}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Information($"Cannot find registry key {keyPath}. : {e}");
            }

            return returnArguments;
        }

        /// <summary>
        /// The mere existence of the demo key switches the installer into demo mode.
        /// </summary>
        private static bool DemoMode()
        {
            // Unlike GetArgumentsFromRegistry, nothing catches a failure here, so an exception
            // opening the key propagates out of Setup.
            using(var key = SystemRegistry.OpenRegistryKey(RegistryLocation.Demo))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Receives parsed switches; each property matches a switch by Name, or by ShortName where
        /// one is given.
        /// </summary>
        private sealed class CommandLineParams
        {
            /// <summary>
            /// The ShortName AcceptTos matches the AcceptTos alias in JsonParams, so both sources
            /// accept the same two spellings.
            /// </summary>
            [CommandLineParameter(Name="AcceptTermsOfService", ShortName = "AcceptTos")]
            public Boolean? AcceptTermsOfService
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ServiceAddressFormat")]
            public string ServiceAddressFormat
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "GeoServiceAddressFormat")]
            public string GeoServiceAddressFormat
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ServiceAddressFormatGlobal")]
            public string ServiceAddressFormatGlobal
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "BranchIntegrationServiceAddressFormat")]
            public string BranchIntegrationServiceAddressFormat
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "BranchIntegrationServices")]
            public string BranchIntegrationServices
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ClientId")]
            public string ClientId
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ClientSecret")]
            public string ClientSecret
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "CustomerName", ShortName = "Customer")]
            public string CustomerName
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "DownloadUrl")]
            public string DownloadUrl
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "Location", ShortName = "ResourceLocationId")]
            public string Location
            {
                get;
                private set;
            }

            /// <summary>
            /// Null means not given, which lets the ?? chains tell an absent switch from an
            /// explicit false.
            /// </summary>
            [CommandLineParameter(Name = "Reconfigure")]
            public bool? Reconfigure
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "InstallerMode")]
            public string InstallerMode
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ActiveDirectoryConfigTests")]
            public bool? ActiveDirectoryConfigTest
            {
                get;
                private set;
            }

            /// <summary>
            /// The switch is named StrictTests, matching the file key, not the property name.
            /// </summary>
            [CommandLineParameter(Name = "StrictTests")]
            public bool? StrictConnectivityTests
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "Staging")]
            public bool? Staging
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "Test")]
            public bool? Test
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "AuthenticationUri")]
            public string AuthenticationUri
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ValidServerPorts")]
            public string ValidServerPorts
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "DisableMaintenance")]
            public bool? DisableMaintenance
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "DisableComponentsUninstall")]
            public bool? DisableComponentsUninstall
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "NewUpgrade")]
            public bool? NewUpgrade
            {
                get;
                private set;
            }

            /// <summary>
            /// Exists only as a switch; the file cannot point to another file.
            /// </summary>
            [CommandLineParameter(Name = "ParametersFilePath")]
            public string ParametersFilePath
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ProxyAddress")]
            public string ProxyAddress
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ProxyBypassList")]
            public string ProxyBypassList
            {
                get;
                private set;
            }

            [CommandLineParameter(Name = "ProxyOverride")]
            public string ProxyOverride
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Deserialized from the parameters file; nullable types mark keys absent from the file so
        /// the switch value can apply.
        /// </summary>
        private sealed class JsonParams
        {
            [JsonProperty("AcceptTermsOfService")]
            public bool? AcceptTermsOfService
            {
                get;
                set;
            }

            /// <summary>
            /// Write-only alias: a file key AcceptTos fills AcceptTermsOfService. If the file has
            /// both spellings, Json.NET applies them in document order, so the later one wins.
            /// </summary>
            [JsonProperty("AcceptTos")]
            private bool? AcceptTos
            {
                set { AcceptTermsOfService = value; }
            }

            [JsonProperty("ServiceAddressFormat")]
            public string ServiceAddressFormat
            {
                get;
                set;
            }

            [JsonProperty("GeoServiceAddressFormat")]
            public string GeoServiceAddressFormat
            {
                get;
                set;
            }

            [JsonProperty("ServiceAddressFormatGlobal")]
            public string ServiceAddressFormatGlobal
            {
                get;
                set;
            }

            [JsonProperty("ClientId")]
            public string ClientId
            {
                get;
                set;
            }

            [JsonProperty("ClientSecret")]
            public string ClientSecret
            {
                get;
                set;
            }

            [JsonProperty("CustomerName")]
            public string CustomerName
            {
                get;
                set;
            }

            /// <summary>
            /// Write-only alias for CustomerName, under the same last-one-wins rule.
            /// </summary>
            [JsonProperty("Customer")]
            private string Customer
            {
                set { CustomerName = value; }
            }

            [JsonProperty("DownloadUrl")]
            public string DownloadUrl
            {
                get;
                set;
            }

            [JsonProperty("Location")]
            public string Location
            {
                get;
                set;
            }

            /// <summary>
            /// Write-only alias for Location, mirroring the switch short name.
            /// </summary>
            [JsonProperty("ResourceLocationId")]
            private string ResourceLocationId
            {
                set { Location = value; }
            }

            [JsonProperty("Reconfigure")]
            public bool? Reconfigure
            {
                get;
                set;
            }

            [JsonProperty("InstallerMode")]
            public string InstallerMode
            {
                get;
                set;
            }

            [JsonProperty("ActiveDirectoryConfigTests")]
            public bool? ActiveDirectoryConfigTest
            {
                get;
                set;
            }

            [JsonProperty("StrictTests")]
            public bool? StrictConnectivityTests
            {
                get;
                set;
            }

            [JsonProperty("Staging")]
            public bool? Staging
            {
                get;
                set;
            }

            [JsonProperty("Test")]
            public bool? Test
            {
                get;
                set;
            }

            [JsonProperty("AuthenticationUri")]
            public string AuthenticationUri
            {
                get;
                set;
            }

            [JsonProperty("ValidServerPorts")]
            public string ValidServerPorts
            {
                get;
                set;
            }

            [JsonProperty("DisableMaintenance")]
            public bool? DisableMaintenance
            {
                get;
                set;
            }

            [JsonProperty("DisableComponentsUninstall")]
            public bool? DisableComponentsUninstall
            {
                get;
                set;
            }

            [JsonProperty("NewUpgrade")]
            public bool? NewUpgrade
            {
                get;
                set;
            }

            [JsonProperty("ProxyAddress")]
            public string ProxyAddress
            {
                get;
                set;
            }

            [JsonProperty("ProxyBypassList")]
            public string ProxyBypassList
            {
                get;
                set;
            }

            [JsonProperty("ProxyOverride")]
            public string ProxyOverride
            {
                get;
                set;
            }
        }
    }
}
