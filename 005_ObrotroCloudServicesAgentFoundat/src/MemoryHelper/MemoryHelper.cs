using System.Diagnostics;
using System.Linq;
using System.Management;
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.MemoryHelper
{
    /// <summary>
    /// Memory figures here are whole megabytes, with any fraction dropped.
    /// </summary>
    public static class MemoryHelper
    {
        /// <summary>
        /// A function that allows us to get the amount of memory utilized by a particular service
        /// </summary>
        public static long MemoryUsedByProcess() // the total amount of memory being consumed by the process
        {
            // Reads the private memory of this process only, not of any other service.
            Process p = Process.GetCurrentProcess();
            var memoryUsedByProcess = ConvertBytesToMegabytes(p.PrivateMemorySize64); // assigns the private memory size 64 value to our memory usage variable and returns it

            return (memoryUsedByProcess);
        }


        /// <summary>
        /// A method that retrieves total memory
        /// </summary>
        public static long GetTotalMemory()
        {
            // Win32_OperatingSystem reports TotalVisibleMemorySize in kilobytes, so it goes
            // through the kilobyte conversion below.
            ObjectQuery wql = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wql);
            ManagementObjectCollection results = searcher.Get();
            ManagementObject mo = results.OfType<ManagementObject>().FirstOrDefault();
            if (mo != null)
            {
                return ConvertKilobytesToMegabytes(Convert.ToInt64(Convert.ToString(mo["TotalVisibleMemorySize"])));
            }
            // With no operating system instance returned, callers get 0 rather than an exception.
            return 0;
        }

        /// <summary>
        /// A method that converts the total memory unit into Megabytes
        /// </summary>
        private static long ConvertKilobytesToMegabytes(long kilobytes)
        {
            // The fraction is dropped, so 16,777,216 KB gives 16,384 MB and 1,536 KB gives 1 MB.
            return (long) (kilobytes / 1024f);
        }

        /// <summary>
        /// A function that converts bytes into megabytes
        /// </summary>
        private static long ConvertBytesToMegabytes(long bytes)
        {
            // For example, 1,572,864 bytes is 1.5 MB and comes back as 1.
            return (long)((bytes / 1024f) / 1024f);
        }

    }
}
