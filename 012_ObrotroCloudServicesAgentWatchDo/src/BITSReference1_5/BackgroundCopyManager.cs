/*
 * Declares the BITS COM interfaces used to create download jobs, and implements the coclass by
 * adapting them to a managed BackgroundCopyManager and its jobs and files. CreateJob makes a
 * managed job and wraps it in a CopyJob. CopyJob forwards each call to that job, converting values
 * to and from the BITS structs and enums. EnumFiles copies the job's current files into CopyFile
 * wrappers held by a CopyFiles enumerator, which hands out one file per Next call. GetError wraps
 * the job's error text in a CopyError.
 */
namespace BITSReference1_5
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Obrotro.Stubs.Bits;

    /// <summary>
    /// The BITS manager interface; only job creation is declared.
    /// </summary>
    [ComImport]
    [Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBackgroundCopyManager
    {
        /// <summary>
        /// For an interface declared with ComImport, the order of its methods fixes their vtable
        /// slots, so CreateJob takes the first slot after the IUnknown methods.
        /// </summary>
        void CreateJob([In, MarshalAs(UnmanagedType.LPWStr)] string DisplayName, [In] BG_JOB_TYPE Type, out GUID pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
    }

    /// <summary>
    /// The coclass interface of the BITS 1.5 manager: <c>new BackgroundCopyManager1_5()</c> creates the manager.
    /// </summary>
    [ComImport]
    [Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    [CoClass(typeof(BackgroundCopyManager1_5Class))]
    public interface BackgroundCopyManager1_5 : IBackgroundCopyManager
    {
    }

    /// <summary>
    /// The manager (CLSID F087771F-D74F-4C1A-BB8A-E16ACA9124EA). COM activation by CLSID does not exist off Windows, so the
    /// coclass hands the calls to the BITS stand-in (stubs/Obrotro.Stubs.Bits).
    /// </summary>
    [Guid("F087771F-D74F-4C1A-BB8A-E16ACA9124EA")]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class BackgroundCopyManager1_5Class : BackgroundCopyManager1_5
    {
        /// <summary>
        /// Every job created through this coclass instance comes from this one manager.
        /// </summary>
        private readonly BackgroundCopyManager _manager = new BackgroundCopyManager();

        public void CreateJob(string DisplayName, BG_JOB_TYPE Type, out GUID pJobId, out IBackgroundCopyJob ppJob)
        {
            // Upload and upload-reply jobs throw here, before any job exists, so a refused call
            // leaves no job behind.
            if (Type != BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD)
            {
                throw new NotSupportedException("Only download jobs are supported.");
            }

            var job = _manager.CreateJob(DisplayName);
            var id = job.Id.ToByteArray();
            // Guid.ToByteArray puts the 32-bit field first, then two 16-bit fields, then eight
            // bytes, each number little-endian. BitConverter reads with the machine's byte order,
            // so on a little-endian machine Data1, Data2 and Data3 come back as the Guid's own
            // fields. Data4 receives the last eight bytes unchanged.
            pJobId = new GUID { Data1 = BitConverter.ToUInt32(id, 0), Data2 = BitConverter.ToUInt16(id, 4), Data3 = BitConverter.ToUInt16(id, 6), Data4 = id.Skip(8).ToArray() };
            ppJob = new CopyJob(job);
        }

        private sealed class CopyJob : IBackgroundCopyJob
        {
            private readonly BackgroundCopyJob _job;

            public CopyJob(BackgroundCopyJob job)
            {
                _job = job;
            }

            public void AddFile(string RemoteUrl, string LocalName) => _job.AddFile(RemoteUrl, LocalName);

            /// <summary>
            /// The file list is copied into a new array on each call, so files added to the job
            /// afterwards do not appear in an enumerator that has already been handed out.
            /// </summary>
            public void EnumFiles(out IEnumBackgroundCopyFiles pEnum) => pEnum = new CopyFiles(_job.Files.Select(f => new CopyFile(f)).ToArray());

            public void Resume() => _job.Resume();

            public void Complete() => _job.Complete();

            public void GetProgress(out _BG_JOB_PROGRESS pVal)
            {
                var files = _job.Files;
                // ulong.MaxValue is the BITS marker for an unknown size, and a single file of
                // unknown size makes the whole job's total unknown. For example, files of 100 and
                // 200 bytes give 300, while 100 and MaxValue give MaxValue. Transferred bytes are
                // always summed.
                pVal = new _BG_JOB_PROGRESS
                {
                    BytesTotal = files.Any(f => f.BytesTotal == ulong.MaxValue) ? ulong.MaxValue : files.Aggregate(0UL, (sum, f) => sum + f.BytesTotal),
                    BytesTransferred = files.Aggregate(0UL, (sum, f) => sum + f.BytesTransferred),
                    FilesTotal = (uint)files.Count,
                    FilesTransferred = (uint)files.Count(f => f.Completed)
                };
            }

            public void GetTimes(out _BG_JOB_TIMES pVal)
            {
                // Until the job has completed its transfer, TransferCompletionTime stays all zero.
                pVal = new _BG_JOB_TIMES
                {
                    CreationTime = ToFileTime(_job.CreationTime),
                    ModificationTime = ToFileTime(_job.ModificationTime),
                    TransferCompletionTime = _job.TransferCompletionTime.HasValue ? ToFileTime(_job.TransferCompletionTime.Value) : default
                };
            }

            /// <summary>
            /// The cast keeps only the numeric value, so the managed job state and BG_JOB_STATE
            /// must match member for member. The same rule applies to the proxy usage cast below.
            /// </summary>
            public void GetState(out BG_JOB_STATE pVal) => pVal = (BG_JOB_STATE)(int)_job.State;

            /// <summary>
            /// Each call builds a new CopyError from the job's error text as it stands at that
            /// moment.
            /// </summary>
            public void GetError(out IBackgroundCopyError ppError) => ppError = new CopyError(_job.ErrorDescription);

            public void SetPriority(BG_JOB_PRIORITY Val)
            {
                // The stand-in runs each job on its own, so the priority changes nothing.
            }

            public void SetMinimumRetryDelay(uint Seconds) => _job.SetMinimumRetryDelay(Seconds);

            public void SetNoProgressTimeout(uint Seconds) => _job.SetNoProgressTimeout(Seconds);

            public void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList) =>
                _job.SetProxySettings((ProxyUsage)(int)ProxyUsage, ProxyList, ProxyBypassList);

            private static _FILETIME ToFileTime(DateTime utc)
            {
                var value = utc.ToFileTimeUtc();
                // The 64-bit file time is split into two halves. For example, 0x0000000100000002
                // gives dwHighDateTime 1 and dwLowDateTime 2.
                return new _FILETIME { dwLowDateTime = (uint)(value & 0xFFFFFFFF), dwHighDateTime = (uint)(value >> 32) };
            }
        }

        private sealed class CopyFile : IBackgroundCopyFile
        {
            private readonly BackgroundCopyFile _file;

            public CopyFile(BackgroundCopyFile file)
            {
                _file = file;
            }

            public void GetRemoteName(out string pVal) => pVal = _file.RemoteName;

            public void GetProgress(out _BG_FILE_PROGRESS pVal) =>
                pVal = new _BG_FILE_PROGRESS { BytesTotal = _file.BytesTotal, BytesTransferred = _file.BytesTransferred, Completed = _file.Completed ? 1 : 0 };
        }

        private sealed class CopyFiles : IEnumBackgroundCopyFiles
        {
            private readonly IBackgroundCopyFile[] _files;
            /// <summary>
            /// Index of the next file that Next will return. It only moves forward until Reset sets
            /// it back to 0.
            /// </summary>
            private int _position;

            public CopyFiles(IBackgroundCopyFile[] files)
            {
                _files = files;
            }

            /// <summary>
            /// Fetches one file at a time, as the callers ask.
            /// </summary>
            public void Next(uint celt, out IBackgroundCopyFile rgelt, ref uint pceltFetched)
            {
                // At most one file is returned, whatever celt asks for. Past the end, rgelt is
                // null and pceltFetched is 0, which tells the caller to stop.
                rgelt = _position < _files.Length ? _files[_position++] : null;
                pceltFetched = rgelt == null ? 0u : 1u;
            }

            public void Reset() => _position = 0;

            /// <summary>
            /// The count is the size of the snapshot and does not depend on the position.
            /// </summary>
            public void GetCount(out uint puCount) => puCount = (uint)_files.Length;
        }

        private sealed class CopyError : IBackgroundCopyError
        {
            private readonly string _description;

            public CopyError(string description)
            {
                _description = description;
            }

            /// <summary>
            /// The same text is returned for any LanguageId.
            /// </summary>
            public void GetErrorDescription(uint LanguageId, out string pErrorDescription) => pErrorDescription = _description;
        }
    }
}
