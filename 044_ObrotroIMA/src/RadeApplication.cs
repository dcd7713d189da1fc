/*
 * Holds one application record as a bag of settable properties. SetDefaults puts every property
 * into a known empty state, so callers can read strings and the array without meeting null.
 */
namespace Obrotro.IMA
{
    using System.Runtime.CompilerServices;

    public class RadeApplication : ImaCustomData
    {
        public uint DataVersion { get; set; }

        public ulong CommonAppUid { get; set; }

        public string BrowserName { get; set; }

        public string RadePrimaryPackageAddress { get; set; }

        public string ApplicationToLaunchFromPackage { get; set; }

        public string CommandLineParameters { get; set; }

        public string[] FileServerPreference { get; set; }

        public bool Offline { get; set; }

        public byte LuaSettings { get; set; }

        public byte CachingOption { get; set; }

        /// <summary>
        /// Call this on a new instance before reading it, because auto-properties start as null. It
        /// sets each string to empty text, FileServerPreference to a zero-length array, the numbers
        /// to zero and Offline to false.
        /// </summary>
        public void SetDefaults()
        {
            this.DataVersion = 0;
            this.CommonAppUid = 0L;
            this.BrowserName = "";
            this.RadePrimaryPackageAddress = "";
            this.ApplicationToLaunchFromPackage = "";
            this.CommandLineParameters = "";
            this.FileServerPreference = new string[0];
            this.Offline = false;
            this.LuaSettings = 0;
            this.CachingOption = 0;
        }
    }
}
