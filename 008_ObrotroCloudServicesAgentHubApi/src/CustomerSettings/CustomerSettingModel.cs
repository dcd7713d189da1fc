/*
 * Returns one customer setting with its `Id` and last update time. It mirrors the create model
 * without the sanitize or length attributes and keeps `Required` only on `Action`, `Type` and
 * `SettingPath`.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    public class CustomerSettingModel
    {
        public string Id { get; set; }
        public string ResourceLocationId { get; set; }
        [Required]
        public CustomerSettingAction Action { get; set; }
        [Required]
        public CustomerSettingType Type { get; set; }
        /// <summary>
        /// The sample builds this value through `WinRegistryPath.ToString`, so it matches the
        /// literal form used by the create model's sample.
        /// </summary>
        [Required]
        public string SettingPath { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string ValueType { get; set; }
        /// <summary>
        /// Nullable, so a setting without a recorded update serializes as null. The sample parses
        /// with the en-GB culture, which fixes the day-before-month order whatever the host
        /// machine's culture is.
        /// </summary>
        public DateTime? UpdatedDateTime { get; set; }
        internal static CustomerSettingModel Sample => new()
        {
            Id = Guid.NewGuid().ToString(),
            ResourceLocationId = "5FD47016-EEEF-48B6-AD63-DCAF9EEE6E66",
            Action = CustomerSettingAction.SetValue,
            Type = CustomerSettingType.WinRegistry,
            SettingPath = new WinRegistryPath { Hive = WinRegistryHive.HKLM, SubKeys = @"SOFTWARE\Obrotro\XaXdCloudProxy" }.ToString(),
            Name = "CtxSta",
            Value = "Https://ticketing.service.example/studioInsi/CtxSta",
            ValueType =  WinRegistryDataType.String.ToString(),
            UpdatedDateTime = DateTime.Parse("17/06/2016", CultureInfo.CreateSpecificCulture("en-GB"))
        };
    }
}
