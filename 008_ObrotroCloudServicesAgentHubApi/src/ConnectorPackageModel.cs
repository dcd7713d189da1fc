/*
 * Describes one connector package by name, version, signature, location and the packages it
 * includes.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorPackageModel
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Signature { get; set; }

        /// <summary>
        /// Kept as raw text. In the sample it is a JSON object mapping each included package name
        /// to its version, and nothing in this model parses it.
        /// </summary>
        public string IncludedPackages { get; set; }

        public string Location { get; set; }

        internal static ConnectorPackageModel Sample
        {
            get
            {
                return new ConnectorPackageModel
                {
                    Name = "Connector",
                    Version = "1.0.0.0",
                    Signature = "1.0.1.0.1.0.1.0.1",
                    IncludedPackages = @"{ ""Package1"": ""1.0.0.0"", ""Package2"": ""2.0.0.0"" }",
                    Location = "DownloadUri"
                };
            }
        }
    }
}
