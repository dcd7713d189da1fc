/*
 * Enums naming a Windows registry hive, a registry value data type, and a customer setting type.
 */
using System;
using System.Text.Json.Serialization;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings
{
    public enum WinRegistryHive
    {
        HKCR, HKCC, HKCU, HKLM, HKU,
        /// <summary>
        /// Undefined is pinned at int.MaxValue, away from the implicit 0-based members.
        /// </summary>
        Undefined = int.MaxValue
    }
    public enum WinRegistryDataType
    {
        Dword, Qword, String, ExpandedString, MultiString, Binary,
        Undefined = int.MaxValue
    }
    public enum CustomerSettingType
    {
        WinRegistry,
        Undefined = int.MaxValue
    }
}
