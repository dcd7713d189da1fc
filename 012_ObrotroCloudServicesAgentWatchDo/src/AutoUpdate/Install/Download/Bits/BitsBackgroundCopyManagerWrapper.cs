/*
 * Owns one BITS manager COM object and hands out wrapped download jobs. The factory builds a new
 * instance, and so a new manager, for each BitsFileDownloader download.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits
{
    using System;
    using System.Runtime.InteropServices;
    using BITSReference1_5;

    public sealed class BitsBackgroundCopyManagerWrapper : IBitsBackgroundCopyManagerWrapper
    {
        /// <summary>
        /// Creates the BITS manager (coclass CLSID F087771F-D74F-4C1A-BB8A-E16ACA9124EA) when the wrapper is built.
        /// </summary>
        private readonly BackgroundCopyManager1_5 _backgroundCopyManager = new BackgroundCopyManager1_5();

        public IBitsBackgroundCopyJobWrapper CreateJob()
        {
            // Creates a download-type job under a fixed display name; the job's GUID is discarded
            // because the job is only reached through the returned wrapper.
            _backgroundCopyManager.CreateJob("Obrotro Cloud Connector", BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out GUID _, out var copyJob);
            return new BitsBackgroundCopyJobWrapper(copyJob);
        }
    }
}
