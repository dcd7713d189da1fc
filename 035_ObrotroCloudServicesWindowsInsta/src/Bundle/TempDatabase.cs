/*
 * Opens an MSI database read-only from a stream by first writing the stream into a new temp file,
 * and deletes that file on disposal. The copy runs in a static helper called from the base
 * constructor argument, so the file is complete before the database opens it. The log context is
 * used only to report a failed deletion.
 */
using System;
using System.ComponentModel;
using System.IO;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Linq;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    /// <summary>
    /// QDatabase class that extracts the database to a temporary location, and deletes
    /// it upon disposal.
    /// </summary>
    internal sealed class TempDatabase : QDatabase
    {
        private readonly ILogContext _logContext;
        public TempDatabase(Stream stream, ILogContext logContext) : base(GetTempFile(stream), DatabaseOpenMode.ReadOnly)
        {
            _logContext = logContext;
        }

        private static string GetTempFile(Stream stream)
        {
            var tempFile = Path.GetTempFileName();
            using (var fileStream = File.Create(tempFile))
            {
                // Copies from the stream's current position to its end, and the source stream is
                // left open.
                stream.CopyTo(fileStream);
            }
            return tempFile;
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, so the database handle is closed before its file is
            // deleted.
            base.Dispose(disposing);
            // On the finalizer path the temp file is left on disk.
            if (!disposing)
                return;
            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                    File.Delete(FilePath);
            }
            catch (Exception e)
            {
                // A failed delete is logged and never rethrown out of Dispose.
                _logContext?.Log.Error("Error deleting msi database temp file " + e.Message);
            }
        }
    }
}
