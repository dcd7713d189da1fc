/*
 * Holds descriptive and hardware facts about one machine, where nine string properties and
 * PcSystemType guard their backing fields with size or range limits. Each guarded setter throws
 * ArgumentException for a value over its limit and stores anything else, null included for
 * strings. The throw happens before the assignment, so a rejected value leaves the previous one in
 * place. Each guarded getter returns null, or 0 for PcSystemType, whenever the stored field is
 * over its limit. The domain, time zone, processor, hypervisor and memory properties are plain
 * auto-properties with no checks.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerMachineInfoModel
    {
        /// <summary>
        /// Each field backs one guarded property below and holds null, or 0 for _pcSystemType,
        /// until its setter runs.
        /// </summary>
        private string _name;
        private string _caption;
        private string _description;
        private string _manufacturer;
        private string _model;
        private string _systemFamily;
        private string _systemSkuNumber;
        private ushort _pcSystemType;
        private string _systemType;
        private string _dnsHostName;

        public string Name
        {
            // A null field gives null, because null > 64 is false and the field itself is
            // returned; a 64-character name comes back as stored.
            get => _name?.Length > 64 ? null : _name;
            // Example: a 65-character value throws and leaves _name unchanged, while null or any
            // length from 0 to 64 is stored as given.
            set => _name = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string Caption
        {
            get => _caption?.Length > 64 ? null : _caption;
            set => _caption = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string Description
        {
            // Description allows up to 128 characters, double the 64 that most of the other
            // strings allow.
            get => _description?.Length > 128 ? null : _description;
            set => _description = value is null || value.Length <= 128 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string Manufacturer
        {
            get => _manufacturer?.Length > 64 ? null : _manufacturer;
            set => _manufacturer = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string Model
        {
            get => _model?.Length > 64 ? null : _model;
            set => _model = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string SystemFamily
        {
            get => _systemFamily?.Length > 64 ? null : _systemFamily;
            set => _systemFamily = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string SystemSkuNumber
        {
            get => _systemSkuNumber?.Length > 64 ? null : _systemSkuNumber;
            set => _systemSkuNumber = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public ushort PcSystemType
        {
            // Falls back to 0 rather than null because the property is a non-nullable ushort.
            get => _pcSystemType > 8 ? (ushort)0 : _pcSystemType;
            // Accepts 0 through 8, so 8 is stored and 9 throws; a ushort cannot hold values below
            // 0.
            set => _pcSystemType = value <= 8 ? value : throw new ArgumentException("Out of range");
        }

        public string SystemType
        {
            get => _systemType?.Length > 64 ? null : _systemType;
            set => _systemType = value is null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
        }

        public string DnsHostName
        {
            // The limit of 253 characters matches the longest DNS name allowed in text form.
            get => _dnsHostName?.Length > 253 ? null : _dnsHostName;
            set => _dnsHostName = value is null || value.Length <= 253 ? value : throw new ArgumentException("Size limit exceeded");
        }

        /// <summary>
        /// Maps strings to ushort values with no size or range checks, unlike the guarded strings
        /// above, and stays null unless assigned.
        /// </summary>
        public IDictionary<string, ushort> DomainInfo { get; set; }

        public short CurrentTimeZone { get; set; }
        public bool DaylightInEffect { get; set; }

        public uint NumberOfProcessors { get; set; }
        public uint NumberOfLogicalProcessors { get; set; }
        public bool HypervisorPresent { get; set; }

        public ulong TotalPhysicalMemoryBytes { get; set; }
    }
}
