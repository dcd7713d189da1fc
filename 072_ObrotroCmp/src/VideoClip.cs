namespace Obrotro.Cmp
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using Resources = Properties.Resources;

    #endregion using directives

    /// <summary>
    /// Acts as a container for information about a video clip captured from a CMP enabled device.
    /// </summary>
    public class VideoClip
    {
        private string metaDataFileName;
        private bool deleted;
        private readonly CmpApi sdkParent;

        /// <summary>
        /// Initializes a new instance of the VideoClip class.
        /// </summary>
        /// <param name="parent">The parent <see cref="CmpApi">CmpApi instance</see> to which this instance belongs.</param>
        internal VideoClip(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;
            // These defaults stay in place until a successful capture completion fills the
            // properties. A failed or timed-out capture keeps them.
            this.Quality = 0;
            this.Camera = CameraSelection.Default;
            this.Resolution = new Size(0, 0);
            this.Size = 0;
            this.Duration = TimeSpan.FromSeconds(0);
        }

        #region Properties

        /// <summary>
        /// Gets the camera to use for video capture.
        /// </summary>
        /// <value>
        /// One of the <see cref="CameraSelection"/> values indicating the camera being used for video capture.
        /// </value>
        public CameraSelection Camera { get; internal set; }

        /// <summary>
        /// Gets the path of the video clip in memory.
        /// </summary>
        /// <value>The path of the video clip in memory.</value>
        public string ClipFileName { get; internal set; }

        /// <summary>
        /// Gets the duration of the captured video clip.
        /// </summary>
        /// <value>
        /// The time duration of the captured video clip.
        /// </value>
        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// Gets the encoding used for the captured video.
        /// </summary>
        /// <value>One of the <see cref="VideoEncoding"/> values indicating the encoding of the captured video.</value>
        public VideoEncoding Encoding { get; internal set; }

        /// <summary>
        /// Gets the quality of the captured video clip.
        /// </summary>
        /// <value>The quality of the captured video clip.</value>
        public int Quality { get; internal set; }

        /// <summary>
        /// Gets the resolution of the captured video clip.
        /// </summary>
        /// <value>The resolution of the captured video clip.</value>
        public Size Resolution { get; internal set; }

        /// <summary>
        /// Gets the size of the captured video clip in bytes.
        /// </summary>
        /// <value>The size of the captured video clip in bytes.</value>
        public int Size { get; internal set; }

        /// <summary>
        /// Always UTC and compared with DateTime.UtcNow in IsDue. Left unset, it is
        /// DateTime.MinValue, so IsDue is already true.
        /// </summary>
        internal DateTime DueTime { get; set; }

        internal Action<IAsyncResult> EndCallback { get; set; }

        /// <summary>
        /// Gets a value indicating whether the captured video is available in memory.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the captured video is available in memory; otherwise, <see langword="false"/>.
        /// </value>
        public bool FileExists
        {
            get
            {
                // A clip marked deleted reports false even if a file with that name still exists
                // on disk. A clip that was never captured has no ClipFileName and also reports
                // false.
                if (string.IsNullOrEmpty(this.ClipFileName) || this.IsDeleted)
                {
                    return false;
                }

                return File.Exists(this.ClipFileName);
            }
        }

        internal bool IsDue
        {
            // Uses >=, so a clip counts as due at the exact instant of its DueTime.
            get { return DateTime.UtcNow >= this.DueTime; }
        }

        internal bool IsDeleted
        {
            get { return this.deleted; }
            set { this.deleted = value; }
        }

        internal string PendingOperationName { get; set; }

        /// <summary>
        /// This is the key in the owning Video's pending table. It is 0 until CaptureVideo returns
        /// an id.
        /// </summary>
        internal long RequestId { get; set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Copies the captured video clip file to a specified location.
        /// </summary>
        /// <param name="destination">The destination where the video clip has to be copied.</param>
        /// <returns>Copied file path.</returns>
        /// <exception cref="CmpException">
        /// <para>"destination" path is incorrect.</para>
        /// <para>"destination" is not a valid path.</para>
        /// <para>Path was a zero-length string, contained only white space, or contained one or more
        /// of the invalid characters. -or-The system could not retrieve the absolute path. -or- The sourceFileName
        /// or destFileName parameters refer to devices that are not disk-based, such as "con:", "com1:", "lpt1:",
        /// os the like.</para>
        /// <para>-or- An I/O error has occurred.</para>
        /// <para>The caller does not have the required permission, or file access permissions are unsatisfied.</para>
        /// <para>The operation to copy a captured video clip could not complete.</para>
        /// </exception>
        public string CopyFile(string destination)
        {
            try
            {
                // With no ClipFileName or a null destination, the path calls throw
                // ArgumentException or a subclass, which is rethrown as CmpException. No
                // FileExists check is made. A missing source surfaces as FileNotFoundException, an
                // IOException, and is wrapped the same way.
                string filename = Path.GetFileName(this.ClipFileName);
                string fullPath = Path.Combine(destination, filename);
                // overwrite is true, so an existing file with the same name at the destination is
                // replaced.
                File.Copy(this.ClipFileName, fullPath, true);
                return fullPath;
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

        /// <summary>
        /// Copies the captured video clip file to the default "Temp" folder.
        /// </summary>
        /// <returns>Full path of the copied file.</returns>
        /// <exception cref="CmpException">
        /// <para>The file was not available in memory.</para>
        /// <para>Path string was a zero-length string or contained only white space -or-contained one or more
        /// of the invalid characters. -or- The system could not retrieve the absolute path.
        /// -or- The sourceFileName or destFileName parameters refer to devices that are not disk-based,
        /// such as "con:", "com1:", "lpt1:", os the like.</para>
        /// <para>-or- An I/O error has occurred.</para>
        /// <para>The caller does not have the required permission, or file access permissions are unsatisfied.</para>
        /// <para>The operation to copy a captured video clip could not complete.</para>
        /// </exception>
        public string CopyFileToTemp()
        {
            string destFile = null;

            if (!this.FileExists)
            {
                throw new CmpException(
                    Resources.PictureNotAvailable,
                    new FileNotFoundException(Resources.PictureNotAvailable));
            }

            try
            {
                string destDirectory = Path.GetTempPath();
                string sourceFilename = Path.GetFileName(this.ClipFileName);
                // The source file name is reused in the temp folder. Copying two clips whose files
                // share a name leaves only the later copy.
                destFile = Path.Combine(destDirectory, sourceFilename);

                File.Copy(this.ClipFileName, destFile, true);
                return destFile;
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

        /// <summary>
        /// Queries the meta data of a "VideoClip" captured from a CMP enabled device.
        /// </summary>
        /// <remarks>
        /// The returned dictionary may be empty, without any element if the capture does not have metadata.
        /// </remarks>
        /// <returns>
        /// A <see cref="Dictionary{TKey,TValue}"/>  that represents the meta data of a
        /// <see cref="VideoClip">captured video clip</see>.
        /// </returns>
        /// <exception cref="CmpException">
        /// Failure reading the meta data.
        /// </exception>
        public Dictionary<string, string> QueryMetaData()
        {
            return CaptureHelpers.ProcessMetaData(this.metaDataFileName);
        }

        #endregion Public methods

        #region Internal methods

        internal void SetDueTime(TimeSpan timeoutInterval)
        {
            // Duration() takes the absolute value; BeginCaptureVideo already guarantees a positive
            // timeout. Example: a 30 s timeout set at UTC time T gives a due time of T + 30 s.
            this.DueTime = DateTime.UtcNow + timeoutInterval.Duration();
        }

        internal void SetMetaData(string fileName)
        {
            this.metaDataFileName = fileName;
        }

        #endregion Internal methods
    }
}
