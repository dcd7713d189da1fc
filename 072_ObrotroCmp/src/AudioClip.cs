using System;
using System.Collections.Generic;
using System.IO;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Represents an audio clip captured from remote host audio device \ device driver
    ///
    /// Instances of this class are returned from the Audio class capture methods
    /// such as Audio.CaptureAudio or Audio.EndCaptureAudio. It provides a wrapper so that,
    /// after capture, the resulting audio is visible as a .NET type in the client AppDomain.
    ///
    /// Use the public members to find out more about the audio clip. Properties FileExists
    /// and ClipFileName can be used to retrieve the saved audio file directly.
    ///
    /// If the audio clip is no longer required call the client\SDK Audio.RemoveAudioClip method
    /// to clean up resources on both sides of the SDK pipeline.
    /// </summary>
    public class AudioClip
    {
        private String metaDataFileName;
        private bool deleted;
        /// <summary>
        /// Reference to the parent API in order to retrieve relevant settings.
        /// </summary>
        private readonly CmpApi sdkParent;

        internal AudioClip(CmpApi parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            this.sdkParent = parent;
            this.Quality = 0;
            this.Encoding = AudioEncoding.Default;
            this.Size = 0;
            this.Duration = TimeSpan.FromSeconds(0);
        }

        /// <summary>
        /// Returns the full path to the location of the captured audio clip
        /// </summary>
        public String ClipFileName { get; internal set; }

        /// <summary>
        /// Duration of the audio clip as measured at the remote capture point
        /// </summary>
        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// Encoding used by the remote capture point to encode the audio before transmitting to the client
        /// </summary>
        public AudioEncoding Encoding { get; internal set; }

        /// <summary>
        /// Detects if the clip is still available (remote host may remove by itself after a period of time)
        /// </summary>
        public Boolean FileExists
        {
            get
            {
                // A deleted clip reports false even if the file is still on disk.
                if (String.IsNullOrEmpty(this.ClipFileName) || this.IsDeleted)
                    return false;

                return File.Exists(this.ClipFileName);
            }
        }


        /// <summary>
        /// Returns a collection of key value pairs used to interpret the meta data associated with
        /// the audio clip.
        /// </summary>
        /// <returns>A Dictionary containing key value pairs of meta data attribute \ values</returns>
        public Dictionary<string, string> QueryMetaData()
        {
            return CaptureHelpers.ProcessMetaData(metaDataFileName);
        }

        /// <summary>
        /// Use this method to copy the audio clip to a specified location. The destination is given as the method argument.
        /// </summary>
        /// <param name="destination">Location to copy the audio clip</param>
        /// <returns>Path to where the audio clip was copied to</returns>
        public String CopyFile(String destination)
        {
            try
            {
                // Keeps only the file name, so the copy takes the source name inside destination
                // and overwrites any file already there.
                string filename = Path.GetFileName(ClipFileName);
                string filepath = Path.Combine(destination, filename);
                File.Copy(ClipFileName, filepath, true);
                return filepath;
            }
            catch (ArgumentException e)
            {
                // All expected file-system exceptions are wrapped in CmpException with the
                // original as inner exception.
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
        /// Use this method to copy the audio clip to temporary location. A path to where the audio clip was copied is returned by the method.
        /// </summary>
        /// <returns>Path to where the audio clip was copied to</returns>
        public String CopyFileToTemp()
        {
            String tempFileName = null;
            // Unlike CopyFile, availability is checked first so a missing or deleted clip fails
            // with FileNotFoundException as inner cause.
            if (!this.FileExists)
            {
                throw new CmpException(Properties.Resources.PictureNotAvailable, new FileNotFoundException(Properties.Resources.PictureNotAvailable));
            }

            try
            {
                string path = Path.GetTempPath();
                string filename = Path.GetFileName(ClipFileName);
                tempFileName = Path.Combine(path, filename);
                // Overwrites any earlier copy of the same name in the temp folder.
                System.IO.File.Copy(ClipFileName, tempFileName, true);
                return tempFileName;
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
        /// The byte size of the captured audio clip
        /// </summary>
        public Int32 Size { get; internal set; }

        /// <summary>
        /// The set audio quality of the capture just performed. Qualities range betwen 0 and 100 with 100 being the best quality with the lowest compression
        /// </summary>
        public Int32 Quality { get; internal set; }

        internal DateTime DueTime { get; set; }

        internal Action<IAsyncResult> EndCallback { get; set; }

        internal bool IsDue
        {
            get
            {
                // Compared in UTC ticks, the same clock SetDueTime uses, so local clock changes do
                // not move the deadline.
                return DateTime.UtcNow.Ticks >= DueTime.Ticks;
            }
        }

        internal Boolean IsDeleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        internal String PendingOperationName { get; set; }

        internal Int64 RequestId { get; set; }

        internal void SetDueTime(TimeSpan timeoutInterval)
        {
            // Duration() takes the absolute value, so a negative interval still gives a future due
            // time.
            DueTime = DateTime.UtcNow + (timeoutInterval.Duration());
        }

        internal void SetMetaData(String fileName)
        {
            // Stores what the capture event supplied as audioMetadata; it is read only when
            // QueryMetaData is called.
            metaDataFileName = fileName;
        }
    }
}
