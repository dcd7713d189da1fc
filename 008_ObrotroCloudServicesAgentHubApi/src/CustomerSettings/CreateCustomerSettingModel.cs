/*
 * Describes one customer setting to create: a setting action and type, a path, and an optional
 * name, value and value type. The string inputs carry the shared sanitize and length attributes;
 * `Action`, `Type` and `SettingPath` are required.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    public class CreateCustomerSettingModel
    {
        [Sanitize]
        [ShortString]
        public string ResourceLocationId { get; set; }
        [Required]
        public CustomerSettingAction Action { get; set; }
        [Required]
        public CustomerSettingType Type { get; set; }
        /// <summary>
        /// The sample writes the path as an interpolated literal. In a regular string `\\\\` yields
        /// two backslashes and `\\` yields one, so it becomes `HKLM:\\SOFTWARE\...`, the same text
        /// `WinRegistryPath.ToString` produces.
        /// </summary>
        [Required]
        [Sanitize]
        [LongString]
        public string SettingPath { get; set; }
        [Sanitize]
        [LongString]
        public string Name { get; set; }
        [Sanitize]
        [LongString]
        public string Value { get; set; }
        /// <summary>
        /// Holds the data type as text; the sample stores `WinRegistryDataType.String.ToString()`,
        /// which is "String".
        /// </summary>
        [Sanitize]
        [LongString]
        public string ValueType { get; set; }
        internal static CreateCustomerSettingModel Sample => new()
        {
            ResourceLocationId = "5FD47016-EEEF-48B6-AD63-DCAF9EEE6E66",
            Action = CustomerSettingAction.SetValue,
            Type = CustomerSettingType.WinRegistry,
            SettingPath = $"{WinRegistryHive.HKLM}:\\\\SOFTWARE\\Obrotro\\XaXdCloudProxy",
            Name = "CtxSta",
            Value = "Https://ticketing.service.example/studioInsi/CtxSta",
            ValueType = WinRegistryDataType.String.ToString()
        };
    }
}
