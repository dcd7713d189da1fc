/*
 * Holds the state of one captured picture: its file paths, format, quality, size, resolution,
 * camera and thumbnail, plus internal bookkeeping for a pending operation (id, due time, callback,
 * deleted flag). The parameterless constructor marks the picture as V2, while the id constructor
 * does not. The copy helpers copy the picture or thumbnail to a folder or the temp path under the
 * same file name, overwriting any existing file. They rethrow the common file-system exceptions as
 * CmpException with the original kept as the inner exception. Metadata is parsed on demand from a
 * file name supplied through SetMetaData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Obrotro.Cmp {
    public class Picture {
        /// <summary>
        /// True only when the parameterless constructor built this picture; IsV2Picture exposes it.
        /// </summary>
        private readonly bool isV2Request;
        private string metaDataFileName;
        private bool deleted;

        /// <summary>
        /// Stores the id through PictureId, so it lands in PictureIdLong; the other fields start at
        /// quality 0, the default camera, no thumbnail and a 0x0 resolution.
        /// </summary>
        internal Picture(int id) {
            isV2Request = false;
            this.PictureId = id;
            this.Quality = 0;
            this.Camera = CameraSelection.Default;
            this.ThumbnailType = ThumbnailType.None;
            this.Resolution = new Size(0, 0);
        }

        /// <summary>
        /// No id is set here, so PictureIdLong stays 0 unless it is assigned later.
        /// </summary>
        internal Picture() {
            isV2Request = true;
            this.Quality = 0;
            this.Camera = CameraSelection.Default;
            this.ThumbnailType = ThumbnailType.None;
            this.Resolution = new Size(0, 0);
        }

        public CameraSelection Camera { get; internal set; }

        /// <summary>
        /// Returns false once IsDeleted is set, even if the file is still on disk.
        /// </summary>
        public bool FileExists {
            get {
                if (string.IsNullOrEmpty(this.FileName) || this.IsDeleted) {
                    return false;
                }
                return File.Exists(this.FileName);
            }
        }

        /// <summary>
        /// Unlike CopyFileToTemp, this does not check FileExists first, so a missing or null
        /// FileName surfaces as a wrapped exception. For example, FileName "C:\a\p1.jpg" and
        /// destination "D:\out" give "D:\out\p1.jpg".
        /// </summary>
        public string CopyFile(string destination) {
            try {
                var filename = Path.GetFileName(this.FileName);
                var destFullPath = Path.Combine(destination, filename);
                File.Copy(this.FileName, destFullPath, true);
                return destFullPath;
            }
            catch (ArgumentException e) {
                throw new CmpException(e.Message, e);
            }
            catch (IOException e) {
                throw new CmpException(e.Message, e);
            }
            catch (UnauthorizedAccessException e) {
                throw new CmpException(e.Message, e);
            }
            catch (NotSupportedException e) {
                throw new CmpException(e.Message, e);
            }
            catch (System.Security.SecurityException e) {
                throw new CmpException(e.Message, e);
            }
        }

        public string CopyFileToTemp()
        {
            // Checking first reports the resource message instead of whatever error File.Copy
            // would raise.
            if (!this.FileExists)
            {
                throw new CmpException(Properties.Resources.PictureNotAvailable,
                    new FileNotFoundException(Properties.Resources.PictureNotAvailable));
            }

            return CopyFileToTemp(FileName);
       }

        public string CopyThumbnailFileToTemp()
        {
            if (!this.ThumbnailExists)
            {
                throw new CmpException(Properties.Resources.ThumbnailNotAvailable,
                    new FileNotFoundException(Properties.Resources.ThumbnailNotAvailable));
            }

            return CopyFileToTemp(ThumbnailFileName);
        }



        public bool IsV2Picture
        {
            get
            {
                return isV2Request;
            }
        }

        public string FileName { get; internal set; }

        public PictureImageFormat Format { get; internal set; }

        public int Quality { get; internal set; }

        /// <summary>
        /// Each call parses the file again; metaDataFileName stays null until SetMetaData runs.
        /// </summary>
        public Dictionary<string, string> QueryMetaData() {
            return CaptureHelpers.ProcessMetaData(this.metaDataFileName);
        }

        public Size Resolution { get; internal set; }

        public int Size { get; internal set; }

        /// <summary>
        /// Unlike FileExists, this ignores IsDeleted and only checks the name and the disk.
        /// </summary>
        public bool ThumbnailExists {
            get {
                return !string.IsNullOrEmpty(this.ThumbnailFileName) && File.Exists(this.ThumbnailFileName);
            }
        }

        public string ThumbnailFileName { get; internal set; }

        public ThumbnailType ThumbnailType { get; internal set; }

        /// <summary>
        /// The getter narrows the long to int, so in an unchecked context an id beyond the int
        /// range keeps only its low 32 bits.
        /// </summary>
        internal int PictureId {
            get {
                return (int)this.PictureIdLong;
            }
            private set {
                this.PictureIdLong = value;
            }
        }

        internal long PictureIdLong { get; set; }

        internal string PendingOperationName { get; set; }

        /// <summary>
        /// DueTime defaults to DateTime.MinValue, so this is true until SetDueTime is called.
        /// </summary>
        internal bool IsDue {
            get {
                return DateTime.UtcNow >= this.DueTime;
            }
        }

        internal bool IsDeleted {
            get {
                return this.deleted;
            }
            set {
                this.deleted = value;
            }
        }

        internal DateTime DueTime { get; set; }

        internal Action<IAsyncResult> EndCallback { get; set; }

        /// <summary>
        /// Duration() takes the absolute value, so an interval of -5 seconds still sets the due
        /// time 5 seconds ahead.
        /// </summary>
        internal void SetDueTime(TimeSpan timeoutInterval) {
            this.DueTime = DateTime.UtcNow + timeoutInterval.Duration();
        }

        internal void SetMetaData(string filename) {
            this.metaDataFileName = filename;
        }

        /// <summary>
        /// Copies into the temp path under the same file name, so a later copy of a file with that
        /// name overwrites the earlier temp copy.
        /// </summary>
        private static string CopyFileToTemp(string fullPath)
        {
            try
            {
                string temp = Path.GetTempPath();
                string filename = Path.GetFileName(fullPath);
                string destFullPath = Path.Combine(temp, filename);
                File.Copy(fullPath, destFullPath, true);
                return destFullPath;
            }
            catch (ArgumentException e)
            {
                throw new CmpException(e.Message, e);
            }
            catch (IOException e)
            {
                throw new CmpException(e.Message, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new CmpException(e.Message, e);
            }
            catch (NotSupportedException e)
            {
                throw new CmpException(e.Message, e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new CmpException(e.Message, e);
            }
        }
    }
}
