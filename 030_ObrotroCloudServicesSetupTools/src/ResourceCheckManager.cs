using System;
using System.IO;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Checks that the machine has the processors, memory and free disk space a connector needs.
    /// </summary>
    public static class ResourceCheckManager
    {
        public const int MinCpuCount = 2;

        public const int MinRamGB = 4;

        public const int MinFreeDiskGB = 20;

        private const double BytesPerGB = 1024d * 1024d * 1024d;

        /// <summary>
        /// Measures the processors, the physical memory and the free space of the system drive.
        /// </summary>
        public static MachineResources Detect()
        {
            var systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            var drive = new DriveInfo(string.IsNullOrEmpty(systemDrive) ? Path.GetPathRoot(Path.GetTempPath()) : systemDrive);

            return new MachineResources(
                Environment.ProcessorCount,
                Math.Round(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / BytesPerGB, 1),
                Math.Round(drive.AvailableFreeSpace / BytesPerGB, 1));
        }
    }

    /// <summary>
    /// The processors, memory and free disk space found on the machine.
    /// </summary>
    public sealed class MachineResources
    {
        public MachineResources(int cpuCount, double memoryGB, double availableDiskGB)
        {
            CpuCount = cpuCount;
            MemoryGB = memoryGB;
            AvailableDiskGB = availableDiskGB;
        }

        public int CpuCount { get; }

        public double MemoryGB { get; }

        public double AvailableDiskGB { get; }

        /// <summary>
        /// Whether every value reaches the minimum of <see cref="ResourceCheckManager"/>.
        /// </summary>
        public bool MatchesMinimum =>
            CpuCount >= ResourceCheckManager.MinCpuCount &&
            MemoryGB >= ResourceCheckManager.MinRamGB &&
            AvailableDiskGB >= ResourceCheckManager.MinFreeDiskGB;
    }
}
