/*
 * Declares the Distribution subsystem's transfer-queue calls, which return their results directly
 * rather than an IMAResult. Except for CopyFile, which uses Local routing and takes fileHost,
 * every call is routed explicitly and takes the target host as its first argument, dest.
 * TransferQueueAddJob returns a ulong that StartJob, ReadJob and TransferQueueDeleteJob take back
 * as jobId. TransferQueueEnumJobs and EnumJobsBySubsystem return arrays of such IDs.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Distribution)]
    public interface IDistribution
    {
        /********************/
        /* Queue Management */
        /********************/

        [EventHandler(0x0003, Routing = EventRouting.Explicit)]
        ulong TransferQueueAddJob(
            HostId dest,
            ushort startFlag,
            DistributionJob job,
            HostId submitterHostId
        );

        [EventHandler(0x0005, Routing = EventRouting.Explicit)]
        void TransferQueueDeleteJob(
            HostId dest,
            ulong jobId
        );

        [EventHandler(0x0007, Routing = EventRouting.Explicit)]
        ulong[] TransferQueueEnumJobs(
            HostId dest
        );

        [EventHandler(0x000B, Routing = EventRouting.Explicit)]
        ulong[] EnumJobsBySubsystem
        (
            HostId dest,
            SubSystemId subSystemId
        );

        /// <summary>
        /// Codes from here on are written as offsets from EnumJobsBySubsystem's 0x000B: this one is
        /// 0x0011, and the rest are 0x0013, 0x0015, 0x0017, 0x0019, 0x0021 and 0x0023.
        /// </summary>
        [EventHandler(0x000B + 0x0006, Routing = EventRouting.Explicit)]
        void ConfigAdminSettings
        (
            HostId dest,
            uint slidingWndSize,
            uint dataBlockSize,
            ulong senderTimeout,
            ulong restartInterval,
            uint threadSleepTime,
            ulong maxRetryCounter
        );

        /// <summary>
        /// dest selects the host answering the call while hostId is a separate argument;
        /// SetTempPath takes the same pair around the path.
        /// </summary>
        [EventHandler(0x000B + 0x0008, Routing = EventRouting.Explicit)]
        string GetTempPath(HostId dest, HostId hostId);

        [EventHandler(0x000B + 0x000A, Routing = EventRouting.Explicit)]
        void SetTempPath(HostId dest, string tempFilePath, HostId hostId);

        [EventHandler(0x000B + 0x000C, Routing = EventRouting.Local)]
        void CopyFile(HostId fileHost, string sourceFilePathName, string destFilePathName);

        [EventHandler(0x000B + 0x000E, Routing = EventRouting.Explicit)]
        DistributionJob ReadJob(HostId dest, ulong jobId);

        /// <summary>
        /// Returns the six values ConfigAdminSettings sets, in the same order.
        /// </summary>
        [EventHandler(0x000B + 0x0016, Routing = EventRouting.Explicit)]
        void GetAdminSettings
        (
            HostId dest,
            out uint slidingWndSize,
            out uint dataBlockSize,
            out ulong senderTimeout,
            out ulong restartInterval,
            out uint threadSleepTime,
            out ulong maxRetryCounter
        );

        [EventHandler(0x000B + 0x0018, Routing = EventRouting.Explicit)]
        void StartJob(HostId dest, ulong jobId);
    }
}
