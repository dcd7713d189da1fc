/*
 * Carries the fields of one offline license event as settable properties with no checks of their
 * own, so every value is stored exactly as given.
 */
namespace Obrotro.IMA
{
    using System;
    using System.Runtime.CompilerServices;

    public class RadeOfflineLicenseEventObject : ImaCustomData
    {
        public uint Dummy { get; set; }

        public uint Version { get; set; }

        public uint LicenseCheckoutTime { get; set; }

        public uint LicenseLease { get; set; }

        public string UserName { get; set; }

        public uint HostId { get; set; }

        public uint LicenseModel { get; set; }
    }
}
