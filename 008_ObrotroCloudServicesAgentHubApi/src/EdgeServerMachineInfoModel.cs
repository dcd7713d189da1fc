/*
 * Holds hardware and OS facts reported for a machine, with length caps on most strings. Each
 * capped string property keeps a private backing field. Its setter stores null or a value within
 * the cap and throws ArgumentException above it, and its getter returns null if the stored value
 * is over the cap. PcSystemType uses the same pattern with a range of 0 to 8 and returns 0 instead
 * of null. DomainInfo and the remaining numeric and bool properties are plain auto-properties with
 * no checks.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerMachineInfoModel
    {
        /// <summary>
        /// Written only through the Name setter, so it holds null or at most 64 characters.
        /// </summary>
        private string _name;
        public string Name
        {
            get
            {
                // With a null field, the comparison null > 64 is false, so the getter returns null
                // through the last line.
                if (_name?.Length > 64)
                {
                    return null;
                }
                return _name;
            }
            set
            {
                // Null and values up to 64 characters are stored. A 65-character value throws
                // ArgumentException("Size limit exceeded") before the assignment, so the old value
                // stays in place.
                _name = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _caption;
        public string Caption
        {
            get
            {
                if (_caption?.Length > 64)
                {
                    return null;
                }
                return _caption;
            }
            set
            {
                _caption = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                if (_description?.Length > 128)
                {
                    return null;
                }
                return _description;
            }
            set
            {
                // Description has twice the usual cap, 128 characters; a 129-character value
                // throws.
                _description = value == null || value.Length <= 128 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _manufacturer;
        public string Manufacturer
        {
            get
            {
                if (_manufacturer?.Length > 64)
                {
                    return null;
                }
                return _manufacturer;
            }
            set
            {
                _manufacturer = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _model;
        public string Model
        {
            get
            {
                if (_model?.Length > 64)
                {
                    return null;
                }
                return _model;
            }
            set
            {
                _model = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _systemFamily;
        public string SystemFamily
        {
            get
            {
                if (_systemFamily?.Length > 64)
                {
                    return null;
                }
                return _systemFamily;
            }
            set
            {
                _systemFamily = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _systemSkuNumber;
        public string SystemSkuNumber
        {
            get
            {
                if (_systemSkuNumber?.Length > 64)
                {
                    return null;
                }
                return _systemSkuNumber;
            }
            set
            {
                _systemSkuNumber = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        /// <summary>
        /// Neither keys nor values are checked. Each value must fit in UInt16 (0 to 65535), and the
        /// dictionary itself may be null.
        /// </summary>
        public IDictionary<string, UInt16> DomainInfo {  get; set; }

        private ushort _pcSystemType;
        public ushort PcSystemType
        {
            get
            {
                // Returns 0 for an out-of-range stored value instead of throwing.
                if (_pcSystemType > 8)
                {
                    return 0;
                }
                return _pcSystemType;
            }
            set
            {
                // Accepts 0 through 8, and 9 throws ArgumentException("Out of range"). Because
                // ushort is unsigned, no lower bound check is needed.
                _pcSystemType = value <= 8 ? value : throw new ArgumentException("Out of range");
            }
        }

        private string _systemType;
        public string SystemType
        {
            get
            {
                if (_systemType?.Length > 64)
                {
                    return null;
                }
                return _systemType;
            }
            set
            {
                _systemType = value == null || value.Length <= 64 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        private string _dnsHostName;
        public string DnsHostName
        {
            get
            {
                if (_dnsHostName?.Length > 253)
                {
                    return null;
                }
                return _dnsHostName;
            }
            set
            {
                // DnsHostName has the largest cap, 253 characters; a 254-character value throws.
                _dnsHostName = value == null || value.Length <= 253 ? value : throw new ArgumentException("Size limit exceeded");
            }
        }

        /// <summary>
        /// A short, so the value ranges from -32768 to 32767, and no range check is applied.
        /// </summary>
        public short CurrentTimeZone { get; set; }

        public bool DaylightInEffect { get; set; }

        /// <summary>
        /// Unsigned 32-bit, so negative counts cannot be represented.
        /// </summary>
        public UInt32 NumberOfProcessors { get; set; }

        public UInt32 NumberOfLogicalProcessors { get; set; }

        public bool HypervisorPresent { get; set; }

        /// <summary>
        /// UInt64 holds byte counts beyond UInt32's limit of 4,294,967,295.
        /// </summary>
        public UInt64 TotalPhysicalMemoryBytes { get; set; }
    }
}
