/*
 * Pairs a registry hive with a subkey path and formats them as one path string.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    public sealed class WinRegistryPath
    {
        public WinRegistryHive Hive { get; set; }
        public string SubKeys { get; set; }
        public override string ToString()
        {
            // In a regular interpolated string `\\\\` yields two backslashes. Hive HKLM with
            // SubKeys `SOFTWARE\X` gives `HKLM:\\SOFTWARE\X`, and a null `SubKeys` leaves just
            // `HKLM:\\`.
            return $"{Hive}:\\\\{SubKeys}";
        }
    }
}
