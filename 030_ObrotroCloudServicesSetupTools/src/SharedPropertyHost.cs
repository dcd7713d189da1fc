using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Represents a shared property host, which will host the properties for several processes.
    /// </summary>
    public sealed class SharedPropertyHost : IDisposable
    {
        private readonly Mutex _mutex;
        private readonly MemoryMappedFile _file;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPropertyHost"/> class.
        /// </summary>
        /// <param name="applicationId">application id</param>
        public SharedPropertyHost(string applicationId)
        {
            // The name is opened if it exists, or created if not. The mutex is not acquired here,
            // and whether it was new is ignored.
            _mutex = new Mutex(false, SharedPropertyDefaults.MutexId(applicationId), out bool _);
            // CreateNew throws IOException if a mapping with this name exists, so only one host
            // per application id can run. Capacity is 65536 bytes.
            // Named maps exist only on Windows; elsewhere the map is a file of that name in the temp folder, deleted on dispose.
            _file = OperatingSystem.IsWindows()
                ? MemoryMappedFile.CreateNew(SharedPropertyDefaults.FileName(applicationId), 65536L)
                : MemoryMappedFile.CreateFromFile(new System.IO.FileStream(System.IO.Path.Combine(System.IO.Path.GetTempPath(), SharedPropertyDefaults.FileName(applicationId)), System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 4096, System.IO.FileOptions.DeleteOnClose), null, 65536L, MemoryMappedFileAccess.ReadWrite, System.IO.HandleInheritability.None, false);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SharedPropertyHost"/> class.
        /// </summary>
        ~SharedPropertyHost()
        {
            Dispose(false);
        }

        /// <summary>
        /// This method disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method disposes this instance.
        /// </summary>
        /// <param name="disposing">disposing</param>
        public void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                _mutex?.Dispose();
                _file?.Dispose();
            }
        }
    }
}
