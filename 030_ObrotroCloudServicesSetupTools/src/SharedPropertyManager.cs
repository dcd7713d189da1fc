using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Obrotro.CloudServices.SetupTools.Properties;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Manages setup or configuration properties shared between a process and an associated setup or configuration host.
    /// </summary>
    public class SharedPropertyManager : ISharedPropertyManager
    {
        /// <summary>
        /// Both the mutex and the mapped file must already be created by the host; this class only
        /// opens them.
        /// </summary>
        public SharedPropertyManager(string applicationId)
        {
            _mutexId = SharedPropertyDefaults.MutexId(applicationId);
            _fileName = SharedPropertyDefaults.FileName(applicationId);
        }

        public IDictionary<string, string> Load()
        {
            string data = String.Empty;

            WithFile(stream =>
            {
                BinaryReader reader = new BinaryReader(stream);
                // ReadString reads a length prefix first; a mapping that is still all zeros reads
                // as an empty string, which yields an empty dictionary.
                data = reader.ReadString();
            });

            // The JSON text "null" deserializes to null, so callers can receive null here.
            return String.IsNullOrEmpty(data) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
        }

        public void Save(IDictionary<string, string> properties)
        {
            string data = JsonConvert.SerializeObject(properties);

            WithFile(stream =>
            {
                BinaryWriter writer = new BinaryWriter(stream);
                // Writes a length prefix and then the data from offset 0. Old bytes past the new
                // end stay in the mapping but are never read, and data larger than the mapping
                // throws.
                writer.Write(data);
            });
        }

        private void WithFile(Action<Stream> action)
        {
            // Attempt to open the mutex associated with shared state.

            try
            {
                // The mutex is opened before the file, so when the host is missing it is reported
                // as HostNotFound.
                using (Mutex sharedMutex = Mutex.OpenExisting(_mutexId))
                {
                    // Acquire the lock on shared state.

                    Acquire(sharedMutex);

                    try
                    {
                        // Disposing the view does not dispose the MemoryMappedFile returned by
                        // OpenExisting.
                        // Off Windows the host's map is a file of that name in the temp folder (see SharedPropertyHost).
                        using (MemoryMappedViewStream mappedStream = (OperatingSystem.IsWindows() ? MemoryMappedFile.OpenExisting(_fileName)
                            : MemoryMappedFile.CreateFromFile(new FileStream(Path.Combine(Path.GetTempPath(), _fileName), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite), null, 0, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, false)).CreateViewStream())
                        {
                            action.Invoke(mappedStream);
                        }
                    }
                    finally
                    {
                        // Release the shared lock.

                        sharedMutex.ReleaseMutex();
                    }
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // The message names the file, not the mutex, even though it was the mutex that
                // could not be opened.
                throw new SharedPropertyException(Resources.SharedProperties_HostNotFound(_fileName));
            }
            catch (FileNotFoundException)
            {
                throw new SharedPropertyException(Resources.SharedProperties_FileNotFound(_fileName));
            }
        }

        private static void Acquire(Mutex mutex)
        {
            bool result;

            try
            {
                // Attempt to obtain exclusive access to the memory mapped file.

                result = mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex is reported as an error even though ownership has passed to
                // this thread, so it is released before reporting.
                mutex.ReleaseMutex();
                throw new SharedPropertyException(Resources.SharedProperties_InvalidLockState);
            }

            // Verify that we have a valid result.

            if (!result)
            {
                // With an infinite wait the result is false only in theory; this check covers a
                // change to a timed wait.
                throw new SharedPropertyException(Resources.SharedProperties_TimedOutWaitingForFile);
            }
        }

        #region Private

        private readonly string _mutexId;
        private readonly string _fileName;

        #endregion
    }
}
