namespace Obrotro.Cmp
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using Interop;
    using Trace = Obrotro.Cmp.Diagnostics;
    using Resources = Properties.Resources;

    #endregion using directives

    /// <summary>
    /// Acts as the interface for capturing video clips from a CMP enabled device.
    /// </summary>
    public class Video : IDisposable
    {
        private const string CaptureVideoAsyncTag = "capturevideo";
        private const string RemoveCapturedVideoAsyncTag = "removevideo";
        private bool capCanCaptureVideo;
        private bool capCanSetQuality;
        private bool capCanSetCustomResolution;
        private bool capCanLimitDuration;
        private bool capCanSetDefaultCamera;
        private bool capEncodingMpeg4;
        private bool capEncodingH264;
        private bool capEncodingH263;
        private bool capEncoding3gpp;
        private object stateLock = new object();
        private readonly CmpApi sdkParent;
        private Dictionary<Int64, KeyValuePair<CmpAsync, VideoClip>> pendingOperations
          = new Dictionary<Int64, KeyValuePair<CmpAsync, VideoClip>>();
        private List<KeyValuePair<CmpAsync, VideoClip>> operationsByTimeout
          = new List<KeyValuePair<CmpAsync, VideoClip>>();
        private System.Timers.Timer timeoutTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Video"/> class.
        /// </summary>
        /// <param name="parent">The parent <see cref="CmpApi">CmpApi instance</see> to which this instance belongs.</param>
        internal Video(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;
            // Capability flags are refreshed whenever the session loads capabilities. On
            // disconnect, pending operations are failed and the flags are cleared.
            this.sdkParent.SessionManager.LoadCapabilities += this.SessionManager_LoadCapabilities;
            this.sdkParent.SessionManager.SessionDisconnectedInternal += this.SessionManager_SessionDisconnectedInternal;

            this.timeoutTimer = new System.Timers.Timer();
            // One-shot timer: Elapsed fires once per Start. Rearming is left to ResetTimer, which
            // starts it only while timed entries remain.
            this.timeoutTimer.AutoReset = false;
            this.timeoutTimer.Elapsed += this.TimeoutTimer_Elapsed;
        }

        ~Video()
        {
            this.OnDispose(false);
        }

        #region Internal methods

        /// <summary>
        /// Perform internal initialisation, setting up event handlers and other behaviours.
        /// </summary>
        internal void Initialise()
        {
            // Capture and removal completions arrive only through these events. Until Initialise
            // has run, a started capture can end only by timeout or disconnect, and a removal only
            // by disconnect.
            this.sdkParent.SessionManager.RawCom.VideoCaptured += this.Video_VideoCaptured;
            this.sdkParent.SessionManager.RawCom.CaptureMediaRemoved += this.Video_CaptureMediaRemoved;
        }

        #endregion Internal methods

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the camera can capture video.
        /// </summary>
        /// <value><see langword="true"/> if the camera can capture video; otherwise, <see langword="false"/>.</value>
        public bool CanCaptureVideo
        {
            get
            {
                bool value;
                lock (this.stateLock)
                {
                    value = this.capCanCaptureVideo;
                }

                return value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera supports limiting the duration for which video can be captured.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the camera DOES support limiting the duration for which video can be captured;
        /// otherwise, <see langword="false"/>.
        /// </value>
        public bool CanLimitDuration
        {
            get
            {
                bool value;
                lock (this.stateLock)
                {
                    value = this.capCanLimitDuration;
                }

                return value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera can be configured to select the camera to use for capturing
        /// video, e.g. the front, back or default camera.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the camera selection can be configured; otherwise, <see langword="false"/>.
        /// </value>
        public bool CanSetDefaultCamera
        {
            get
            {
                bool value;
                lock (this.stateLock)
                {
                    value = this.capCanSetDefaultCamera;
                }

                return value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the resolution of the video capture can be set.
        /// </summary>
        /// <value><see langword="true"/> if the resolution can be set; otherwise, <see langword="false"/>.</value>
        public bool CanSetQuality
        {
            get
            {
                bool value;
                lock (this.stateLock)
                {
                    value = this.capCanSetQuality;
                }

                return value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the resolution of the captured video can be set.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the camera supports setting the resolution of
        /// captured video; otherwise, <see langword="false"/>.
        /// </value>
        public bool CanSetResolution
        {
            get
            {
                bool value;
                lock (this.stateLock)
                {
                    value = this.capCanSetCustomResolution;
                }

                return value;
            }
        }

        /// <summary>
        /// Queries whether a specific pixel format is supported.
        /// </summary>
        /// <param name="videoEncoding">
        /// One of the <see cref="VideoEncoding"/> values indicating the video encoding to be checked.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified video encoding is supported;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        public bool IsVideoEncodingSupported(VideoEncoding videoEncoding)
        {
            lock (this.stateLock)
            {
                switch (videoEncoding)
                {
                    case VideoEncoding.Default:
                        return this.capCanCaptureVideo;
                    case VideoEncoding.H263:
                        return this.capEncodingH263;
                    case VideoEncoding.H264:
                        return this.capEncodingH264;
                    case VideoEncoding.Mpeg4:
                        return this.capEncodingMpeg4;
                    case VideoEncoding.ThreeGPP:
                        return this.capEncoding3gpp;
                    default:
                        return false;
                }
            }
        }

        #endregion Properties

        #region Asynchronous pattern methods

        /// <summary>
        /// Initiates the asynchronous operation to capture a video clip from the CMP camera.
        /// </summary>
        /// <param name="videoCaptureOptions">The options with which to configure the behaviour of the camera when
        /// capturing video, e.g. the encoding of the video, resolution and capture duration limit.</param>
        /// <param name="timeout">The duration for which to wait before timing out if the camera does not successfully
        /// capture video.</param>
        /// <param name="endCallback">
        /// An optional callback to invoke when the capture operation succeeds, fails or is cancelled.
        /// </param>
        /// <returns>
        /// A <see cref="System.IAsyncResult"/> object that represents an asynchronous operation to capture video
        /// using the CMP camera.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="videoCaptureOptions"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="timeout"/> is less than or equal to zero or greater than 60 minutes.
        /// </exception>
        public IAsyncResult BeginCaptureVideo(
            VideoCaptureOptions videoCaptureOptions,
            TimeSpan timeout,
            Action<IAsyncResult> endCallback)
        {
            if (videoCaptureOptions == null)
            {
                throw new ArgumentNullException("videoCaptureOptions");
            }

            // The accepted range is greater than zero and up to exactly 60 minutes. TimeSpan.Zero
            // and negative values are rejected; 60 minutes is accepted.
            if (timeout <= TimeSpan.FromSeconds(0) || timeout > TimeSpan.FromMinutes(60))
            {
                throw new ArgumentOutOfRangeException("timeout");
            }

            // The clip is created before dispatch and used as the AsyncState, so EndCaptureVideo
            // can return it however the operation ends.
            VideoClip clip = new VideoClip(this.sdkParent) { EndCallback = endCallback,
                PendingOperationName = "CaptureVideo" };
            var ar = new CmpAsync(CaptureVideoAsyncTag, clip);
            sdkParent.BeginInternalDispatch(
                () =>
                {
                    Exception error;
                    // These checks run inside the internal dispatch, not on the caller's thread.
                    // Failures such as an unavailable CMP or missing capability therefore reach
                    // the caller through the IAsyncResult and endCallback, not as exceptions from
                    // BeginCaptureVideo.
                    if (!sdkParent.SessionManager.IsCmpAvailable)
                    {
                        error = new CmpException(Resources.CmpUnavailableExceptionMsg);
                    }
                    else if (!this.CanCaptureVideo)
                    {
                        // Return early with exception saying not supported
                        error = new NotSupportedException(Resources.CaptureVideoNotSupported);
                    }
                    else
                    {
                        try
                        {
                            var com = this.sdkParent.SessionManager.SafeCom as ICMPCapture;
                            if (com != null)
                            {
                                KeyValuePair<CmpAsync, VideoClip> pendingInfo
                                  = new KeyValuePair<CmpAsync, VideoClip>(ar, clip);
                                int captureResult;

                                // If callback is already implemented (waiting for callback) and timed out, function
                                // calls a remove captured data function, causing a deadlock
                                lock (this.stateLock)
                                {
                                    // The id is registered under the same lock that surrounds the
                                    // CaptureVideo call. VideoCaptured also takes stateLock, so a
                                    // completion raised on another thread during the call blocks
                                    // until the entry exists. Without that, the completion would
                                    // find no entry and be dropped as a mismatch.
                                    CMP_CAPTURE_VIDEO_OPTIONS comVideoCaptureOptions = videoCaptureOptions.ToComType();
                                    long id;
                                    captureResult = com.CaptureVideo(ref comVideoCaptureOptions, out id);
                                    clip.RequestId = id;
                                    this.pendingOperations[id] = pendingInfo;
                                }

                                if (CmpStatus.Succeeded(captureResult))
                                {
                                    error = null;
                                    clip.SetDueTime(timeout);
                                    lock (this.stateLock)
                                    {
                                        // The timer is stopped while the list changes and is
                                        // re-armed by ResetTimer once the new head is known.
                                        this.timeoutTimer.Stop();
                                        // Between the two locks, VideoCaptured or a disconnect may
                                        // already have removed the entry. In that case the
                                        // operation is finished and must not be queued for
                                        // timeout; otherwise it would time out a second time
                                        // later.
                                        if (this.pendingOperations.ContainsKey(clip.RequestId))
                                        {
                                            // operationsByTimeout stays sorted by ascending
                                            // DueTime, so index 0 is always the next to expire.
                                            // The new entry goes in front of the first entry due
                                            // at the same time or later. For due times [10 s, 20
                                            // s, 30 s], a new 20 s entry lands at index 1, giving
                                            // [10, 20 new, 20, 30]. If nothing is due later, the
                                            // entry is appended.
                                            int pos = this.operationsByTimeout.FindIndex(
                                                (KeyValuePair<CmpAsync, VideoClip> arg) =>
                                                {
                                                    return clip.DueTime <= arg.Value.DueTime;
                                                });
                                            if (pos >= 0)
                                            {
                                                this.operationsByTimeout.Insert(pos, pendingInfo);
                                            }
                                            else
                                            {
                                                this.operationsByTimeout.Add(pendingInfo);
                                            }
                                        }
                                    }

                                    // Runs outside the lock above. ResetTimer takes stateLock
                                    // itself and arms the timer for whichever entry is now first.
                                    this.ResetTimer();
                                }
                                else
                                {
                                    error = new CmpCallFailedException(captureResult);
                                    Trace.TraceCmpComError(
                                        MethodBase.GetCurrentMethod(),
                                        "ICMPCapture.CaptureVideo",
                                        captureResult);
                                }
                            }
                            else
                            {
                                error = new CmpException(Resources.ComInterfaceCastError("ICMPCapture"));
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException e)
                        {
                            error = new CmpException(e.Message, e);
                        }
                    }

                    // Only failures complete here. A successful request stays pending until
                    // Video_VideoCaptured, the timeout timer or a session disconnect completes it.
                    if (error != null)
                    {
                        lock (this.stateLock)
                        {
                            // Drops the entry added before the COM call. Otherwise
                            // BeginRemoveVideoClip would keep rejecting this clip as pending, and
                            // a disconnect would complete it a second time.
                            this.pendingOperations.Remove(clip.RequestId);
                        }

                        ar.SetCompleted(error);
                        if (endCallback != null)
                        {
                            this.sdkParent.BeginExternalDispatch(() => endCallback(ar));
                        }
                    }
                });

            return ar;
        }

        /// <summary>
        /// Completes an outstanding asynchronous operation to capture video using the CMP camera.
        /// </summary>
        /// <param name="asyncResult">
        /// The <see cref="IAsyncResult"/> returned from the corresponding call to
        /// <see cref="BeginCaptureVideo"/>.
        /// </param>
        /// <returns>
        /// A <see cref="VideoClip"/> instance that represents the captured video clip.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="asyncResult"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="asyncResult"/> did not come from a <see cref="BeginCaptureVideo"/> operation or
        /// this method has already been called for the asynchronous request.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// The operation was not able to complete.
        /// </exception>
        public VideoClip EndCaptureVideo(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, CaptureVideoAsyncTag);
            if (asyncResult.AsyncState is VideoClip)
            {
                return asyncResult.AsyncState as VideoClip;
            }
            else
            {
                throw new CmpException(Resources.InternalErrorAsyncNoState);
            }
        }

        #endregion Asynchronous pattern methods

        #region Synchronous wrappers

        /// <summary>
        /// Synchronously capture video using the CMP camera.
        /// </summary>
        /// <param name="videoCaptureOptions">
        /// The options with which to configure the behaviour of the camera when capturing video, e.g. the encoding
        /// of the video, resolution and capture duration limit.
        /// </param>
        /// <param name="timeout">
        /// The duration for which to wait before timing out if the camera does not successfully capture video.
        /// </param>
        /// <returns>
        /// A <see cref="VideoClip"/> instance that represents the captured video clip.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="videoCaptureOptions"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="timeout"/> is less than or equal to zero or greater than 60 minutes.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// The operation was not able to complete.
        /// </exception>
        public VideoClip CaptureVideo(VideoCaptureOptions videoCaptureOptions, TimeSpan timeout)
        {
            IAsyncResult asyncResult = this.BeginCaptureVideo(videoCaptureOptions, timeout, null);
            return this.EndCaptureVideo(asyncResult);
        }

        /// <summary>
        /// Initiates the asynchronous operation to remove a video clip from the CMP storage.
        /// </summary>
        /// <param name="videoClip">
        /// The <see cref="VideoClip"/> instance that represents the video clip to be removed from the CMP storage.
        /// </param>
        /// <param name="endCallback">
        /// An optional callback to invoke when the request to remove the video clip succeeds,
        /// fails or is cancelled.
        /// </param>
        /// <returns>
        /// A <see cref="IAsyncResult"/> object that represents an asynchronous operation to remove captured images
        /// from CMP storage.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="videoClip"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Cannot remove a pending video clip. Wait till the corresponding EndCaptureVideo method is completed.
        /// </exception>
        public IAsyncResult BeginRemoveVideoClip(VideoClip videoClip, Action<IAsyncResult> endCallback)
        {
            if (videoClip == null)
            {
                throw new ArgumentNullException("videoClip");
            }

            lock (this.stateLock)
            {
                // pendingOperations holds both captures and removals under the clip's RequestId. A
                // clip whose capture is still pending, or whose removal is already in flight, is
                // rejected here.
                if (this.pendingOperations.ContainsKey(videoClip.RequestId))
                {
                    throw new InvalidOperationException(
                        Resources.CannotRemovePendingVideoOperation(videoClip.RequestId));
                }
            }

            var ar = new CmpAsync(RemoveCapturedVideoAsyncTag, videoClip);
            videoClip.EndCallback = endCallback;
            videoClip.PendingOperationName = "RemoveVideoClip";
            this.sdkParent.BeginInternalDispatch(
                () =>
                {
                    bool complete = false;
                    Exception error;
                    // A clip already marked deleted completes at once as a success, without
                    // calling into CMP.
                    if (videoClip.IsDeleted)
                    {
                        error = null;
                        complete = true;
                    }
                    else if (!this.sdkParent.SessionManager.IsCmpAvailable)
                    {
                        error = new CmpException(Resources.CmpUnavailableExceptionMsg);
                    }
                    else if (!this.CanCaptureVideo)
                    {
                        // Return early with exception saying not supported
                        error = new NotSupportedException(Resources.CaptureVideoNotSupported);
                    }
                    else
                    {
                        try
                        {
                            var com = this.sdkParent.SessionManager.SafeCom as ICMPCapture;
                            if (com != null)
                            {
                                lock (this.stateLock)
                                {
                                    // Registered before RemoveCapturedData so that a fast
                                    // CaptureMediaRemoved event finds the entry. Removals are not
                                    // added to operationsByTimeout, so they never time out; they
                                    // end only through that event or a disconnect.
                                    this.pendingOperations[videoClip.RequestId]
                                        = new KeyValuePair<CmpAsync, VideoClip>(ar, videoClip);
                                }

                                int rc = com.RemoveCapturedData(videoClip.RequestId);
                                if (CmpStatus.Succeeded(rc))
                                {
                                    error = null;
                                }
                                else
                                {
                                    error = new CmpCallFailedException(rc);
                                    Trace.TraceCmpComError(
                                        MethodBase.GetCurrentMethod(),
                                        "ICMPCapture.RemoveCapturedData",
                                        rc);
                                }
                            }
                            else
                            {
                                error = new CmpException(Resources.ComInterfaceCastError("ICMPCapture"));
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException e)
                        {
                            error = new CmpException(e.Message, e);
                        }
                    }

                    // A successful RemoveCapturedData call does not complete the operation here.
                    // Completion waits for Video_CaptureMediaRemoved.
                    if (complete || error != null)
                    {
                        // If the async operation was a failure, cleanup pending operation
                        if (error != null)
                        {
                            lock (this.stateLock)
                            {
                                this.pendingOperations.Remove(videoClip.RequestId);
                            }
                        }

                        ar.SetCompleted(error);
                        if (endCallback != null)
                        {
                            this.sdkParent.BeginExternalDispatch(
                                () => endCallback(ar));
                        }
                    }
                });

            return ar;
        }

        /// <summary>
        /// Completes an outstanding asynchronous operation to remove a video clip from the CMP.
        /// </summary>
        /// <param name="asyncResult">
        /// The <see cref="IAsyncResult"/> returned from the corresponding
        /// call to <see cref="BeginRemoveVideoClip"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="asyncResult"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="asyncResult"/> did not come from a <see cref="BeginRemoveVideoClip"/>
        /// operation or this method has already been called for the asynchronous request.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// The operation was not able to complete.
        /// </exception>
        public void EndRemoveVideoClip(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, RemoveCapturedVideoAsyncTag);
        }

        /// <summary>
        /// Removes a video clip from the CMP.
        /// </summary>
        /// <param name="videoClip">
        /// The <see cref="VideoClip">VideoClip instance</see> that represents the video clip or clips to be removed.
        /// </param>
        public void RemoveVideoClip(VideoClip videoClip)
        {
            IAsyncResult ar = this.BeginRemoveVideoClip(videoClip, null);
            this.EndRemoveVideoClip(ar);
        }

        #endregion Synchronous wrappers

        #region Private methods

        /// <summary>
        /// Arms the single timer for the earliest due entry at index 0. That entry's DueTime may
        /// already be past, giving a zero or negative dueFromNow. The value is passed through
        /// CaptureHelpers.FormatInterval before it becomes the Interval. With no entries, the timer
        /// stays stopped.
        /// </summary>
        private void ResetTimer()
        {
            lock (this.stateLock)
            {
                this.timeoutTimer.Stop();
                if (this.operationsByTimeout.Count > 0)
                {
                    KeyValuePair<CmpAsync, VideoClip> top = this.operationsByTimeout[0];
                    TimeSpan dueFromNow = top.Value.DueTime - DateTime.UtcNow;
                    this.timeoutTimer.Interval = CaptureHelpers.FormatInterval(dueFromNow.TotalMilliseconds);
                    this.timeoutTimer.Start();
                }
            }
        }

        #endregion Private methods

        #region CMP session event handlers

        private void SessionManager_LoadCapabilities(object sender, EventArgs e)
        {
            bool isCaptureAvailable = false;
            bool canSetQuality = false;
            bool hasCustomResolution = false;
            bool canLimitDuration = false;
            bool hasDefaultCamera = false;
            bool hasEncodingMpeg4 = false;
            bool hasEncodingH264 = false;
            bool hasEncodingH263 = false;
            bool hasEncoding3gpp = false;

            ICapabilities cap = this.sdkParent.SessionManager.SafeCom as ICapabilities;
            if (cap != null)
            {
                bool value;
                int res;

                res = cap.GetCapabilityBool(
                    CMP_CAP_ID.CAPID_CAPTURE,
                    ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_ENABLE),
                    out value);
                // A failed query counts as "not supported" and is traced; it never aborts the
                // capability load.
                bool captureEnabled = CmpStatus.Succeeded(res) ? value : false;
                if (!CmpStatus.Succeeded(res))
                {
                    Trace.TraceCmpComError(
                        MethodBase.GetCurrentMethod(),
                        "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_ENABLE",
                        res);
                }

                // The queries are nested, so when capture or video capture is off, every video
                // flag keeps its false default.
                if (captureEnabled)
                {
                    res = cap.GetCapabilityBool(
                        CMP_CAP_ID.CAPID_CAPTURE,
                        ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO),
                        out value);
                    isCaptureAvailable = CmpStatus.Succeeded(res) ? value : false;
                    if (!CmpStatus.Succeeded(res))
                    {
                        Trace.TraceCmpComError(
                            MethodBase.GetCurrentMethod(),
                            "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_VIDEO",
                            res);
                    }

                    if (isCaptureAvailable)
                    {
                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_SET_QUALITY),
                            out value);
                        canSetQuality = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_VIDEO_SET_QUALITY",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_SET_RESOLUTION),
                            out value);
                        hasCustomResolution = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_SET_RESOLUTION",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_SET_DURATION),
                            out value);
                        canLimitDuration = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_SET_DURATION",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_SET_DEFAULT_CAMERA),
                            out value);
                        hasDefaultCamera = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_SET_DEFAULT_CAMERA",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_ENCODING_MPEG4),
                            out value);
                        hasEncodingMpeg4 = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_ENCODING_MPEG4",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_ENCODING_H264),
                            out value);
                        hasEncodingH264 = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_ENCODING_H264",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_ENCODING_H263),
                            out value);
                        hasEncodingH263 = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / CAP_CAPTURE_VIDEO_ENCODING_H263",
                                res);
                        }

                        res = cap.GetCapabilityBool(
                            CMP_CAP_ID.CAPID_CAPTURE,
                            ((int)CMP_CAP_CAPTURE.CAP_CAPTURE_VIDEO_ENCODING_3GPP),
                            out value);
                        hasEncoding3gpp = CmpStatus.Succeeded(res) ? value : false;
                        if (!CmpStatus.Succeeded(res))
                        {
                            Trace.TraceCmpComError(
                                MethodBase.GetCurrentMethod(),
                                "ICapabilities.GetCapabilityBool: CAPID_CAPTURE" +
                                    " / ",
                                res);
                        }
                    }
                }
            }
            else
            {
                Trace.TraceInternalError(
                    MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // All flags are published together under the lock, so readers never see a mix of old
            // and new capabilities.
            lock (this.stateLock)
            {
                this.capCanCaptureVideo = isCaptureAvailable;
                this.capCanSetQuality = canSetQuality;
                this.capCanSetCustomResolution = hasCustomResolution;
                this.capCanLimitDuration = canLimitDuration;
                this.capCanSetDefaultCamera = hasDefaultCamera;
                this.capEncodingMpeg4 = hasEncodingMpeg4;
                this.capEncodingH264 = hasEncodingH264;
                this.capEncodingH263 = hasEncodingH263;
                this.capEncoding3gpp = hasEncoding3gpp;
            }
        }

        private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
        {
            List<KeyValuePair<CmpAsync, VideoClip>> foundPending;
            lock (this.stateLock)
            {
                this.timeoutTimer.Stop();
                // The pending entries are copied and cleared under the lock, then completed
                // outside it. Completion code and callbacks therefore never run while stateLock is
                // held. The copy includes pending removals as well as captures.
                foundPending = this.pendingOperations.Values.ToList();
                this.pendingOperations.Clear();
                this.operationsByTimeout.Clear();
            }

            foreach (var entry in foundPending)
            {
                var ar = entry.Key;
                var clip = entry.Value;

                ar.SetCompleted(
                    new CmpException(Resources.DisconnectWaitingForAsyncCompletion(clip.PendingOperationName)));
                if (clip.EndCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(() => clip.EndCallback(ar));
                }
            }

            // Capabilities reset last, so CanCaptureVideo reports false until LoadCapabilities
            // runs again for a new session.
            lock (this.stateLock)
            {
                this.capCanCaptureVideo = false;
                this.capCanSetQuality = false;
                this.capCanSetCustomResolution = false;
                this.capCanLimitDuration = false;
                this.capCanSetDefaultCamera = false;
                this.capEncodingMpeg4 = false;
                this.capEncodingH264 = false;
                this.capEncodingH263 = false;
                this.capEncoding3gpp = false;
            }
        }

        #endregion CMP session event handlers

        #region Timer event handlers

        /// <summary>
        /// Runs on a thread-pool thread. Only the head of the sorted list is examined, so at most
        /// one operation times out per firing. If the head is not yet due, nothing completes and
        /// the timer is simply re-armed.
        /// </summary>
        private void TimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool restartTimer = false;

            var ar = default(CmpAsync);
            var clip = default(VideoClip);

            lock (this.stateLock)
            {
                if (this.operationsByTimeout.Count > 0)
                {
                    KeyValuePair<CmpAsync, VideoClip> top = this.operationsByTimeout[0];
                    if (top.Value.IsDue)
                    {
                        ar = top.Key;
                        clip = top.Value;

                        // The entry is removed from both collections before completing. A
                        // VideoCaptured event that arrives later then finds no entry and is
                        // ignored.
                        this.operationsByTimeout.RemoveAt(0);
                        this.pendingOperations.Remove(clip.RequestId);
                    }

                    // When the list becomes empty, the timer stays stopped until a new capture is
                    // queued.
                    restartTimer = this.operationsByTimeout.Count > 0;
                }
            }

            if (restartTimer)
            {
                this.ResetTimer();
            }

            // Completion happens outside the lock. The clip is still passed as the result, so
            // EndCaptureVideo can return it alongside the timeout error.
            if (ar != null && clip != null)
            {
                ar.SetCompleted(new TimeoutException(Resources.CaptureVideoTimeout), clip);
                if (clip.EndCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(() => clip.EndCallback(ar));
                }
            }
        }

        #endregion Timer event handlers

        #region CMP event handlers

        private void Video_CaptureMediaRemoved(int rc, long captureId)
        {
            KeyValuePair<CmpAsync, VideoClip> pendingInfo;
            lock (this.stateLock)
            {
                // An id with no entry means the removal was already failed, for example by a
                // disconnect, or it was never requested through this instance. The event is then
                // ignored.
                if (this.pendingOperations.ContainsKey(captureId))
                {
                    pendingInfo = this.pendingOperations[captureId];
                    this.pendingOperations.Remove(captureId);
                }
                else
                {
                    // captureId mismatch
                    pendingInfo = new KeyValuePair<CmpAsync, VideoClip>(null, null);
                }
            }

            if (pendingInfo.Key != null)
            {
                var ar = pendingInfo.Key;
                var clip = pendingInfo.Value;

                Exception captureError = null;
                if (CmpStatus.Succeeded(rc))
                {
                    // Marking the clip deleted makes FileExists false and lets a later removal of
                    // the same clip complete immediately.
                    clip.IsDeleted = true;
                }
                else
                {
                    captureError = new CmpCallFailedException(rc);
                    Trace.TraceCmpComError(
                        MethodBase.GetCurrentMethod(),
                        "ICMPCapture.RemoveCapturedData",
                        rc);
                }

                ar.SetCompleted(captureError);
                if (clip.EndCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(() => clip.EndCallback(ar));
                }
            }
        }

        private void Video_VideoCaptured(int rc,
            long uniqueId,
            string videoMetadata,
            string Filename,
            int videoSize,
            CMP_CAPTURE_QUALITY Quality,
            CMP_CAPTURE_CAMERA CameraSelection,
            CMP_VIDEO_ENCODING Encoding,
            int DesiredWidth,
            int DesiredHeight,
            int DurationLimit)
        {
            bool success = false;
            KeyValuePair<CmpAsync, VideoClip> pendingInfo;
            lock (this.stateLock)
            {
                // Unknown ids cover late completions after a timeout or disconnect; they are
                // ignored.
                if (this.pendingOperations.ContainsKey(uniqueId))
                {
                    pendingInfo = this.pendingOperations[uniqueId];
                    this.pendingOperations.Remove(uniqueId);

                    // The same pair object was stored in both collections, so value equality finds
                    // the entry in operationsByTimeout.
                    this.operationsByTimeout.Remove(pendingInfo);
                    success = true;
                    // The timer is stopped because the removed entry may have been the head;
                    // ResetTimer below re-arms it for the next one.
                    this.timeoutTimer.Stop();
                }
                else
                {
                    // uniqueId mismatch
                    pendingInfo = default(KeyValuePair<CmpAsync, VideoClip>);
                }
            }

            if (success)
            {
                this.ResetTimer();

                var ar = pendingInfo.Key;
                var videoClip = pendingInfo.Value;

                Exception captureError = null;
                // On failure, the clip keeps its constructor defaults and is still handed back as
                // the result together with the error.
                if (CmpStatus.Succeeded(rc))
                {
                    videoClip.ClipFileName = Filename;
                    videoClip.SetMetaData(videoMetadata);
                    videoClip.Quality = (int)Quality;
                    videoClip.Camera = (global::Obrotro.Cmp.CameraSelection)CameraSelection;
                    videoClip.Encoding = (VideoEncoding)Encoding;
                    videoClip.Resolution = new Size(DesiredWidth, DesiredHeight);
                    videoClip.Size = videoSize;
                    videoClip.Duration = TimeSpan.FromSeconds(DurationLimit);
                }
                else
                {
                    captureError = new CmpCallFailedException(rc);
                    Trace.TraceCmpComError(
                        MethodBase.GetCurrentMethod(),
                        "ICMPCapture.CaptureVideo",
                        rc);
                }

                // Callbacks always go through the external dispatch rather than being invoked on
                // this event's thread.
                ar.SetCompleted(captureError, videoClip);
                if (videoClip.EndCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(() => videoClip.EndCallback(ar));
                }
            }
        }

        #endregion CMP event handlers

        #region IDisposable Members

        public void Dispose()
        {
            this.OnDispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is released here. Event subscriptions on the session manager and RawCom
        /// are left in place.
        /// </summary>
        private void OnDispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (this.timeoutTimer != null)
                {
                    this.timeoutTimer.Dispose();
                }
            }
        }

        #endregion IDisposable Members
    }
}
