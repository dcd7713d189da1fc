using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.Cmp.Interop;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Timer = System.Timers.Timer;

namespace Obrotro.Cmp
{
    /// <summary>
    ///
    /// Exposes methods and properties to allow an instance of a Obrotro SDK client to
    /// access audio capture operations while connnected as the audio sink to an XenApp
    /// host desktop session.
    ///
    /// Accessed using the <code>CmpApi.Audio</code> property.
    ///
    /// The methods in this class provide asynchronous operations to request
    /// that the XenApp host capture audio from the
    /// session's audio source.
    ///
    /// Use CmpApi.Audio.BeginCaptureAudio or CmpApi.Audio.CaptureAudio to capture audio.
    ///
    /// Use <code>BeginRemoveAudioClip / EndRemoveAudioClip</code> or the synchronous method
    /// <code>RemoveAudioClip</code> to remove captured audio that is no longer required.
    ///
    /// The availability of capability-related capture services can be queried at any time
    /// using the Can?? properties.
    /// </summary>
    /// 
    public class Audio : IDisposable
    {
        /// <summary>
        /// The tag passed to CmpAsync and checked again by EndAsyncOperation, so a capture result
        /// cannot be ended through EndRemoveAudioClip or the other way round.
        /// </summary>
        private const string CaptureAudioAsyncTag = "captureaudio";
        private const string RemoveAudioAsyncTag = "removeaudio";

        private readonly CmpApi sdkParent;

        #region Capabilities
        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio operations are supported, else false.
        /// </summary>
        private bool capCanCaptureAudio;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio quality setting support is available, else false.
        /// </summary>
        private bool capCanControlQuality;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio duration limiting support is available, else false.
        /// </summary>
        private bool capCanLimitDuration;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding to MPEG-4 is supported, else false.
        /// </summary>
        private bool capEncodingMpeg4;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding to MP3 is supported, else false.
        /// </summary>
        private bool capEncodingMp3;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding to 3GP is supported, else false.
        /// </summary>
        private bool capEncoding3gpp;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding to WAV is supported, else false.
        /// </summary>
        private bool capEncodingWav;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding to Advanced Audio Coding (AAC) is supported, else false.
        /// </summary>
        private bool capEncodingAacAdts;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding using AMR narrow-band audio is supported, else false.
        /// </summary>
        private bool capEncodingAmrNb;

        /// <summary>
        /// Set to true if XenApp host integration is detected indicating that audio encoding using AMR wide-band audio is supported, else false.
        /// </summary>
        private bool capEncodingAmrWb;
        #endregion

        /// <summary>
        /// Guards the capability flags, pendingOperations, operationsByTimeout and the timer; every
        /// read or write of these happens under this lock.
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// Pending capture and remove operations keyed by request id.
        /// </summary>
        private Dictionary<long, KeyValuePair<CmpAsync, AudioClip>> pendingOperations = new Dictionary<long, KeyValuePair<CmpAsync, AudioClip>>();

        /// <summary>
        /// List (FIFO) of pending capture operations ordered by timeout interval ascending.
        /// </summary>
        private List<KeyValuePair<CmpAsync, AudioClip>> operationsByTimeout = new List<KeyValuePair<CmpAsync, AudioClip>>();

        /// <summary>
        /// Timer to trigger timeout of pending capture operations
        /// </summary>
        private Timer timeoutTimer;

        internal Audio(CmpApi parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            this.sdkParent = parent;
            // Capabilities are reloaded on each LoadCapabilities event and cleared on disconnect,
            // so the Can properties follow the current session.
            this.sdkParent.SessionManager.LoadCapabilities += SessionManager_LoadCapabilities;
            this.sdkParent.SessionManager.SessionDisconnectedInternal += SessionManager_SessionDisconnectedInternal;

            this.timeoutTimer = new Timer();
            // One-shot timer; ResetTimer re-arms it for the new head of the queue after each
            // change.
            this.timeoutTimer.AutoReset = false;
            this.timeoutTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimeoutTimer_Elapsed);
        }

        /// <summary>
        /// The finaliser for the Audio API class
        /// </summary>
        ~Audio()
        {
            OnDispose(false);
        }

        /// <summary>
        /// The COM events are hooked here rather than in the constructor; until this runs,
        /// completions from the host are not received and pending captures can only end by timeout
        /// or disconnect.
        /// </summary>
        internal void Initialise()
        {
            ((Interop.ICMPEvents_Event)this.sdkParent.SessionManager.RawCom).AudioCaptured += Audio_AudioCaptured;
            ((Interop.ICMPEvents_Event)this.sdkParent.SessionManager.RawCom).CaptureMediaRemoved += Audio_CaptureMediaRemoved;
        }

        /// <summary>
        /// Detects whether audio capture is supported at the external audio sink component (XenApp host device).
        /// If false indicates that the XenApp host integration is unsupported or not installed.
        /// Return True If the CAP_CAPTURE_ENABLE and CAP_CAPTURE_AUDIO capabilities are detected, else False.
        /// </summary>
        public bool CanCaptureAudio
        {
            get
            {
                bool retval;
                lock (stateLock)
                {
                    retval = this.capCanCaptureAudio;
                }
                return retval;
            }
        }

        /// <summary>
        /// Detects whether the maximum audio duration of an audio clip can be limited \ controlled at the external audio sink component (XenApp host device).
        /// Return True if the CAP_CAPTURE_AUDIO_SET_DURATION capability is detected, else False.
        /// </summary>
        public bool CanLimitDuration
        {
            get
            {
                bool retval;
                lock (stateLock)
                {
                    retval = this.capCanLimitDuration;
                }
                return retval;
            }
        }

        /// <summary>
        /// Detects whether the audio quality setting can be controlled at the external audio sink component (XenApp host device).
        /// Return True if the CAP_CAPTURE_AUDIO_SET_QUALITY capability is detected, else False.
        /// </summary>
        public bool CanSetQuality
        {
            get
            {
                bool retval;
                lock (stateLock)
                {
                    retval = this.capCanControlQuality;
                }
                return retval;
            }
        }

        /// <summary>
        /// Detects if the specified audio encoding type is supported by the external audio sink component (XenApp host device).
        /// </summary>
        /// <param name="encoding">The <see cref="AudioEncoding">AudioEncoding</see> of interest.</param>
        /// <returns>
        /// Supported encodings are returned from the <code>ICapabilities.GetCapabilityBool()</code> method using the CAP_CAPTURE_AUDIO_ENCODING_xxxx capabilities:
        ///
        /// True if the AudioEncoding type is supported by the XenApp host capture server integration, else False.
        ///
        /// Generic parameters mapped to CAPID_CAPTURE:
        /// CAP_CAPTURE_ENABLE             - True if XenApp host's external audio sink component is available and audio can be captured
        /// CAP_CAPTURE_AUDIO              - True if the external audio sink component supports capturing audio clips
        /// CAP_CAPTURE_AUDIO_SET_QUALITY  - True if audio quality setting is supported by the external audio sink component
        /// CAP_CAPTURE_AUDIO_SET_DURATION - True if audio duration control is supported by the external audio sink component
        ///
        /// Specific parameters mapped to CAPID_CAPTURE:
        /// CAP_CAPTURE_AUDIO_ENCODING_MPEG4    - True if audio encoding to .mp4 is supported by the external audio sink component
        /// CAP_CAPTURE_AUDIO_ENCODING_MP3      - True if audio encoding to .mp3 is supported by the external audio sink component
        /// CAP_CAPTURE_AUDIO_ENCODING_3GPP     - True if audio encoding to .3gp is supported by the external audio sink component
        /// CAP_CAPTURE_AUDIO_ENCODING_WAV      - True if audio encoding to .wav is supported by the external audio sink component
        /// CAP_CAPTURE_AUDIO_ENCODING_AAC_ADTS - True if audio encoding to AAC ADTS audio format is supported (ADTS means Audio Data Transport Stream (ADTS), defined in ISO 13818-7)
        /// CAP_CAPTURE_AUDIO_ENCODING_AMR_NB   - True if AMR Narrow Band audio is supported
        /// CAP_CAPTURE_AUDIO_ENCODING_AMR_WB   - True if AMR Wide Band audio is supported
        /// </returns>
        public bool IsAudioEncodingSupported(AudioEncoding encoding)
        {
            // AudioEncoding.Default is reported as supported whenever capture itself is supported;
            // any value not listed gives false.
            lock (stateLock)
            {
                switch (encoding)
                {
                    case AudioEncoding.Default:
                        return this.capCanCaptureAudio;
                    case AudioEncoding.AacAdts:
                        return this.capEncodingAacAdts;
                    case AudioEncoding.AmrNb:
                        return this.capEncodingAmrNb;
                    case AudioEncoding.AmrWb:
                        return this.capEncodingAmrWb;
                    case AudioEncoding.Mpeg4:
                        return this.capEncodingMpeg4;
                    case AudioEncoding.Mp3:
                        return this.capEncodingMp3;
                    case AudioEncoding.ThreeGpp:
                        return this.capEncoding3gpp;
                    case AudioEncoding.Wav:
                        return this.capEncodingWav;
                    default:
                        return false;
                }
            }
        }
        #region CaptureAudio

        /// <summary>
        /// Commence an asynchronous request to capture audio from the external audio source component (XenApp host device) and return a handle to track the Async operation. The asynchronous operation may be completed by calling <code>EndCaptureAudio</code>.
        /// </summary>
        /// <param name="audioCaptureOptions">Audio capture options enumeration containing bitflags indicating: Quality, MaxDuration \ DurationLimit \ audioPlaybackDuration</param>
        /// <param name="timeout">A timeout indicating how long to wait for the capture operation to complete (greater than zero, at most 60 minutes)</param>
        /// <param name="endCallback">An OPTIONAL callback to execute when the asynchronous operation has ended</param>
        /// <returns>Returns an IAsyncResult which can be used to correlate the asynchronous operation's end request with it's origin call by supplying the IAsyncResult object as an argument to EndCaptureAudio.</returns>
        public IAsyncResult BeginCaptureAudio(AudioCaptureOptions audioCaptureOptions, TimeSpan timeout, Action<IAsyncResult> endCallback)
        {
            if (audioCaptureOptions == null)
                throw new ArgumentNullException("audioCaptureOptions");

            // Zero, negative and anything over 60 minutes are rejected before any work is queued.
            if (timeout <= TimeSpan.FromSeconds(0) || timeout > TimeSpan.FromMinutes(60))
                throw new ArgumentOutOfRangeException("timeout");

            AudioClip clip = new AudioClip(sdkParent)
            {
                EndCallback = endCallback,
                PendingOperationName = "CaptureAudio",
            };

            CmpAsync ar = new CmpAsync(CaptureAudioAsyncTag, clip);

            // Delegate task to background thread
            sdkParent.BeginInternalDispatch(delegate()
            {
                // Pre-condition
                Exception capTaskEx;

                // These checks run on the dispatch thread, so a session that drops after Begin
                // returns is still reported through the IAsyncResult rather than thrown to the
                // caller.
                if (!sdkParent.SessionManager.IsCmpAvailable)
                    capTaskEx = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                else if (!CanCaptureAudio)
                    capTaskEx = new NotSupportedException(Properties.Resources.CaptureAudioNotSupported);
                else
                {
                    try
                    {
                        ICMPCapture compointer = sdkParent.SessionManager.SafeCom as ICMPCapture;
                        if (compointer != null)
                        {
                            // Hook up this instance to respond to the Async completion event, 2nd instance to expire if required
                            KeyValuePair<CmpAsync, AudioClip> opktv = new KeyValuePair<CmpAsync, AudioClip>(ar, clip);

                            // Actually perform the audio capture operation
                            int rc;
                            CMP_CAPTURE_AUDIO_OPTIONS audioOptionsCmp = audioCaptureOptions.ToComType();
                            long captureId;

                            // The call and the registration share one lock so that an
                            // AudioCaptured event for this id, which takes the same lock, cannot
                            // be handled before the entry exists.
                            lock (stateLock)
                            {
                                rc = compointer.CaptureAudio(ref audioOptionsCmp, out captureId);
                                clip.RequestId = captureId;
                                this.pendingOperations[captureId] = opktv;
                            }

                            if (CmpStatus.Succeeded(rc))
                            {
                                capTaskEx = null;
                                // The due time is counted from the moment the host accepted the
                                // request, not from the call to BeginCaptureAudio.
                                clip.SetDueTime(timeout);

                                lock (stateLock)
                                {
                                    // Enqueue the pending operation here since we need to set it's timeout before releasing to timer
                                    this.timeoutTimer.Stop();
                                    // If the completion event already arrived and removed the
                                    // entry, the operation is not queued, so a finished capture is
                                    // never timed out.
                                    if (this.pendingOperations.ContainsKey(clip.RequestId))
                                    {
                                        var operationsByTimeout = this.operationsByTimeout;

                                        // Insert at position in queue based on timeout interval (faster)
                                        int pos = operationsByTimeout.FindIndex(delegate(KeyValuePair<CmpAsync, AudioClip> arg)
                                        {
                                            // Finds the first entry due no earlier than this one;
                                            // equal due times put the new entry first. Example:
                                            // due 10s, 20s, 30s plus new 20s gives 10s, new, 20s,
                                            // 30s.
                                            return clip.DueTime <= arg.Value.DueTime;
                                        });

                                        if (0 <= pos)
                                        {
                                            operationsByTimeout.Insert(pos, opktv);
                                        }
                                        else
                                        {
                                            operationsByTimeout.Add(opktv);
                                        }
                                    }
                                }

                                ResetTimer();
                            }
                            else
                            {
                                // Call failed
                                capTaskEx = new CmpCallFailedException(rc);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.CaptureAudio", rc);
                            }
                        }
                        else
                        {
                            // Report unable to cast interface pointer to correct type
                            capTaskEx = new CmpException(Properties.Resources.ComInterfaceCastError("ICMPCapture"));
                        }
                    }
                    catch (COMException e)
                    {
                        capTaskEx = new CmpException(e.Message, e);
                    }
                }

                // Notify awaiting thread that the operation is completed
                if (capTaskEx != null)
                {
                    lock (stateLock)
                    {
                        // If the failure happened before CaptureAudio set RequestId, this removes
                        // whatever entry has the clip's starting id.
                        this.pendingOperations.Remove(clip.RequestId);
                    }
                    ar.SetCompleted(capTaskEx);
                    if (endCallback != null)
                    {
                        // Callbacks go through BeginExternalDispatch so user code does not run on
                        // the internal thread.
                        sdkParent.BeginExternalDispatch(() => endCallback(ar));
                    }
                }
            });

            return ar;
        }

        /// <summary>
        /// Completes an asynchronous CaptureAudio operation
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from BeginCaptureAudio</param>
        /// <returns>An AudioClip containing the captured audio clip requested during the corresponding call to BeginCaptureAudio.</returns>
        public AudioClip EndCaptureAudio(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, CaptureAudioAsyncTag);

            // AsyncState is the clip supplied when the CmpAsync was created; any other state is
            // reported as an internal error.
            if (asyncResult.AsyncState is AudioClip)
            {
                return asyncResult.AsyncState as AudioClip;
            }
            else
            {
                throw new CmpException(Properties.Resources.InternalErrorAsyncNoState);
            }
        }

        /// <summary>
        /// Request to synchronously capture an audio clip with attributes <code>audioCaptureOptions</code> from the audio source component (XenApp host device), waiting at most <code>timeout</code>
        /// </summary>
        /// <param name="audioCaptureOptions">Audio capture options enumeration containing bitflags indicating: Quality, MaxDuration \ DurationLimit \ audioPlaybackDuration</param>
        /// <param name="timeout">How long to wait for the capture operation to complete</param>
        /// <returns>An AudioClip containing the captured audio clip</returns>
        public AudioClip CaptureAudio(AudioCaptureOptions audioCaptureOptions, TimeSpan timeout)
        {
            // Blocks in EndCaptureAudio until capture, failure, timeout or disconnect; the timeout
            // check means this wait has an upper bound.
            IAsyncResult asyncResult = BeginCaptureAudio(audioCaptureOptions, timeout, null);

            return EndCaptureAudio(asyncResult);
        }
        #endregion

        #region RemoveAudioClip

        /// <summary>
        /// Request to asynchronously remove an audio clip from the external audio source component (XenApp host device)
        /// </summary>
        /// <param name="audioClip">AudioClip instance representing a previously captured clip to remove from the remote host.</param>
        /// <param name="endCallback">Optional callback to execute when the asynchronous operation has completed</param>
        /// <returns>IAsyncResult represending the Asynchronous operation. Completion will assert the removal has succeded (and throw if called is not successful). To ensure that the clip has been removed, wait on this IAsyncResult object by calling EndRemoveAudioClip.</returns>
        public IAsyncResult BeginRemoveAudioClip(AudioClip audioClip, Action<IAsyncResult> endCallback)
        {
            if (audioClip == null)
                throw new ArgumentNullException("audioClip");

            // Check for illegal use by trying to remove a clip waiting on a capture operation
            lock (stateLock)
            {
                if (this.pendingOperations.ContainsKey(audioClip.RequestId))
                    throw new InvalidOperationException(Properties.Resources.CannotRemovePendingAudioOperation(audioClip.RequestId));
            }

            CmpAsync ar = new CmpAsync(RemoveAudioAsyncTag, audioClip);

            // Overwrites the capture callback on the clip, so later completion handlers call the
            // remove callback.
            audioClip.EndCallback = endCallback;
            audioClip.PendingOperationName = "RemoveAudioClip";

            // Delegate task to background thread
            sdkParent.BeginInternalDispatch(delegate()
            {
                // Pre-condition
                Exception rmTaskEx;
                bool shortCircuit = false;

                // A clip already removed completes at once with success and the host is not called
                // again.
                if (audioClip.IsDeleted)
                {
                    rmTaskEx = null;
                    shortCircuit = true; // This implicitly calls endCallback in the main body of the function
                }
                else if (!sdkParent.SessionManager.IsCmpAvailable)
                    rmTaskEx = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                else if (!CanCaptureAudio)
                    rmTaskEx = new NotSupportedException(Properties.Resources.CaptureAudioNotSupported);
                else
                {
                    try
                    {
                        ICMPCapture compointer = sdkParent.SessionManager.SafeCom as ICMPCapture;
                        if (compointer != null)
                        {
                            // Hook up this instance to respond to the Async completion event
                            lock (stateLock)
                            {
                                // Registered before the COM call so the CaptureMediaRemoved event
                                // finds it even if raised during RemoveCapturedData.
                                pendingOperations[audioClip.RequestId] = new KeyValuePair<CmpAsync, AudioClip>(ar, audioClip);
                            }

                            // Remove the audio clip
                            int result = compointer.RemoveCapturedData(audioClip.RequestId);

                            if (CmpStatus.Succeeded(result))
                            {
                                // Success here only means the request was accepted; completion and
                                // IsDeleted come from Audio_CaptureMediaRemoved.
                                rmTaskEx = null;
                            }
                            else
                            {
                                // Call failed
                                rmTaskEx = new CmpCallFailedException(result);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.RemoveCapturedData", result);
                            }
                        }
                        else
                        {
                            // Report unable to cast interface pointer to correct type
                            rmTaskEx = new CmpException(Properties.Resources.ComInterfaceCastError("ICMPCapture"));
                        }
                    }
                    catch (COMException e)
                    {
                        rmTaskEx = new CmpException(e.Message, e);
                    }
                }

                // Notify awaiting thread that the operation is completed
                if (shortCircuit || rmTaskEx != null)
                {
                    // On the short-circuit path nothing was registered, so there is nothing to
                    // remove.
                    if (rmTaskEx != null)
                    {
                        lock (stateLock)
                        {
                            pendingOperations.Remove(audioClip.RequestId);
                        }
                    }

                    ar.SetCompleted(rmTaskEx);
                    if (endCallback != null)
                    {
                        sdkParent.BeginExternalDispatch(() => endCallback(ar));
                    }
                }
            });

            return ar;
        }

        /// <summary>
        /// Completes an asynchronous RemoveAudioClip operation
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the corresponding call to BeginRemoveAudioClip</param>
        public void EndRemoveAudioClip(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, RemoveAudioAsyncTag);
        }

        /// <summary>
        /// Removes a captured audio clip from the audio source component (XenApp host device) - the synchronous form of the '
        /// Begin / End RemoveAudioClip' methods
        /// </summary>
        /// <param name="audioClip">AudioClip instance representing a previously captured audio clip to remove from the remote host.</param>
        public void RemoveAudioClip(AudioClip audioClip)
        {
            IAsyncResult asyncResult = BeginRemoveAudioClip(audioClip, null);

            EndRemoveAudioClip(asyncResult);
        }

        /// <summary>
        /// Events for ids not pending, such as removes already cancelled by a disconnect, are
        /// ignored.
        /// </summary>
        private void Audio_CaptureMediaRemoved(int rc, long captureId)
        {
            // Remove from pending operation list
            KeyValuePair<CmpAsync, AudioClip> opktc;
            lock (stateLock)
            {
                // Remove operations are never in operationsByTimeout, so only the dictionary is
                // updated and they have no timeout.
                if (this.pendingOperations.ContainsKey(captureId))
                {
                    opktc = this.pendingOperations[captureId];
                    this.pendingOperations.Remove(captureId);
                }
                else
                {
                    // Short circuit reporting if operation could not be removed
                    opktc = new KeyValuePair<CmpAsync, AudioClip>(null, null);
                }
            }

            if (opktc.Key != null)
            {
                CmpAsync ar = opktc.Key;
                AudioClip image = opktc.Value;
                Exception rmTaskEx = null;
                // Check call returned OK
                if (CmpStatus.Succeeded(rc))
                {
                    // Mark clip as deleted
                    image.IsDeleted = true;
                }
                else
                {
                    // Call failed
                    rmTaskEx = new CmpCallFailedException(rc);
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.RemoveCapturedData", rc);
                }

                ar.SetCompleted(rmTaskEx);
                if (image.EndCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => image.EndCallback(ar));
                }
            }
        }

        /// <summary>
        /// Arms the timer for the soonest due entry; with an empty queue it stays stopped.
        /// </summary>
        private void ResetTimer()
        {
            lock (stateLock)
            {
                this.timeoutTimer.Stop();
                if (0 < this.operationsByTimeout.Count)
                {
                    var opktw = this.operationsByTimeout[0];
                    var timeTillDue = opktw.Value.DueTime - DateTime.UtcNow;
                    // timeTillDue can be zero or negative when the head is already overdue, so
                    // FormatInterval must turn it into an interval the timer accepts.
                    this.timeoutTimer.Interval = CaptureHelpers.FormatInterval(timeTillDue.TotalMilliseconds);
                    this.timeoutTimer.Start();
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs on the COM event thread; a capture already timed out or cancelled is not in
        /// pendingOperations and is ignored.
        /// </summary>
        private void Audio_AudioCaptured(int rc, long uniqueId, string audioMetadata, string Filename, int audioSize, CMP_CAPTURE_QUALITY Quality, CMP_AUDIO_ENCODING Encoding, int DurationLimit)
        {
            bool populated = false;

            KeyValuePair<CmpAsync, AudioClip> opktc;
            lock (stateLock)
            {
                if (this.pendingOperations.ContainsKey(uniqueId))
                {
                    opktc = this.pendingOperations[uniqueId];
                    this.pendingOperations.Remove(uniqueId);
                    // Remove from the timout queue
                    this.operationsByTimeout.Remove(opktc);
                    populated = true;
                    this.timeoutTimer.Stop();
                }
                else
                {
                    // The completion event may have been deferred and this is a response to a cancelled sequence
                    opktc = new KeyValuePair<CmpAsync, AudioClip>();
                }
            }

            if (populated)
            {
                // Called outside the lock after the stop above so the next capture still gets its
                // timeout.
                ResetTimer();

                CmpAsync ar = opktc.Key;
                AudioClip audioClip = opktc.Value;
                Exception capTaskEx = null;

                if (CmpStatus.Succeeded(rc))
                {
                    audioClip.ClipFileName = Filename;
                    audioClip.SetMetaData(audioMetadata);
                    audioClip.Quality = (int)Quality;
                    audioClip.Encoding = (AudioEncoding)Encoding;
                    audioClip.Size = audioSize;
                    // DurationLimit from the event is taken as whole seconds; for example 30 gives
                    // a Duration of 00:00:30.
                    audioClip.Duration = TimeSpan.FromSeconds(DurationLimit);
                }
                else
                {
                    // Call failed
                    capTaskEx = new CmpCallFailedException(rc);
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.CaptureAudio", rc);
                }

                ar.SetCompleted(capTaskEx, audioClip);
                if (audioClip.EndCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => audioClip.EndCallback(ar));
                }
            }
        }

        /// <summary>
        /// Everything in flight fails with CmpException, since no completion events will follow for
        /// the old session.
        /// </summary>
        private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
        {
            // Handle and clear down any residual 'in flight' async capture operations
            // Remove the in flight operations so that the query capture handler stops posting completion operations
            var pendingOps = new List<KeyValuePair<CmpAsync, AudioClip>>();
            lock (stateLock)
            {
                this.timeoutTimer.Stop();
                // Copied and cleared under the lock, then completed outside it so callbacks and
                // SetCompleted never run while holding stateLock.
                pendingOps = this.pendingOperations.Values.ToList();
                this.pendingOperations.Clear();
                this.operationsByTimeout.Clear();
            }

            // Then fire the end callbacks for each in flight operation to indicate that these operations have been cancelled.
            foreach (var opai in pendingOps)
            {
                CmpAsync ar = opai.Key;
                AudioClip clip = opai.Value;

                string stateInfo = Properties.Resources.DisconnectWaitingForAsyncCompletion(clip.PendingOperationName);

                ar.SetCompleted(new CmpException(stateInfo));
                if (clip.EndCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => clip.EndCallback(ar));
                }
            }

            // Clear down the capabilities
            lock (stateLock)
            {
                capCanCaptureAudio = false;
                capCanControlQuality = false;
                capCanLimitDuration = false;
                capEncodingMpeg4 = false;
                capEncodingMp3 = false;
                capEncoding3gpp = false;
                capEncodingWav = false;
                capEncodingAacAdts = false;
                capEncodingAmrNb = false;
                capEncodingAmrWb = false;
            }
        }

        /// <summary>
        /// Queries whether audio capture is supported by the XenApp host integration by checking the
        /// CAP_CAPTURE_ENABLE and CAP_CAPTURE_AUDIO capabilities
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionManager_LoadCapabilities(object sender, EventArgs e)
        {
            bool captureAudioCap = false;

            bool controlAudioQualityCap = false;
            bool controlAudioDurationCap = false;
            bool captureAudioEncodingMpeg4Cap = false;
            bool captureAudioEncodingMp3Cap = false;

            bool captureAudioEncoding3gppCap = false;
            bool captureAudioEncodingWavCap = false;
            bool captureAudioAacAdtsCap = false;
            bool captureAudioEncodingAmrNbCap = false;
            bool captureAudioEncodingAmrWbCap = false;


            var capabilities = sdkParent.SessionManager.SafeCom as ICapabilities;
            if (capabilities != null)
            {
                bool result;
                int rc;

                // Controls what is captured
                rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_ENABLE, out result);
                // A failed query counts as false, so a host error reads as unsupported instead of
                // throwing.
                bool captureEnabled = CmpStatus.Succeeded(rc) ? result : false;
                if (!CmpStatus.Succeeded(rc))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_ENABLE", rc);
                }

                // Each sub-capability is asked for only when its parent is true; otherwise it
                // stays false.
                if (captureEnabled)
                {
                    rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO, out result);
                    captureAudioCap = CmpStatus.Succeeded(rc) ? result : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO", rc);
                    }

                    if (captureAudioCap)
                    {
                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_SET_QUALITY, out result);
                        controlAudioQualityCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_SET_QUALITY", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_SET_DURATION, out result);
                        controlAudioDurationCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_SET_DURATION", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_MPEG4, out result);
                        captureAudioEncodingMpeg4Cap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_MPEG4", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_MP3, out result);
                        captureAudioEncodingMp3Cap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_MP3", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_3GPP, out result);
                        captureAudioEncoding3gppCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_3GPP", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_WAV, out result);
                        captureAudioEncodingWavCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_WAV", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_AAC_ADTS, out result);
                        captureAudioAacAdtsCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_AAC_ADTS", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_AMR_NB, out result);
                        captureAudioEncodingAmrNbCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_AMR_NB", rc);
                        }

                        rc = capabilities.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_AUDIO_ENCODING_AMR_WB, out result);
                        captureAudioEncodingAmrWbCap = CmpStatus.Succeeded(rc) ? result : false;
                        if (!CmpStatus.Succeeded(rc))
                        {
                            Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_AUDIO_ENCODING_AMR_WB,", rc);
                        }
                    }
                }
            }
            else
            {
                // Warn about unable to check capabilities
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // All flags are set together in one lock so readers never see a mix of old and new
            // capability values.
            lock (stateLock)
            {
                capCanCaptureAudio = captureAudioCap;
                capCanControlQuality = controlAudioQualityCap;
                capCanLimitDuration = controlAudioDurationCap;
                capEncodingMpeg4 = captureAudioEncodingMpeg4Cap;
                capEncodingMp3 = captureAudioEncodingMp3Cap;
                capEncoding3gpp = captureAudioEncoding3gppCap;
                capEncodingWav = captureAudioEncodingWavCap;
                capEncodingAacAdts = captureAudioAacAdtsCap;
                capEncodingAmrNb = captureAudioEncodingAmrNbCap;
                capEncodingAmrWb = captureAudioEncodingAmrWbCap;
            }
        }

        private void TimeoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool stillPending = false;
            KeyValuePair<CmpAsync, AudioClip> opktt;

            CmpAsync ar = null;
            AudioClip audioClip = null;
            lock (stateLock)
            {
                // Only the head is checked; if the timer fires early the entry stays and the timer
                // is re-armed for it.
                if (0 < this.operationsByTimeout.Count)
                {
                    opktt = this.operationsByTimeout[0];
                    if (opktt.Value.IsDue)
                    {
                        ar = opktt.Key;
                        audioClip = opktt.Value;
                        // Remove from both queues
                        this.operationsByTimeout.RemoveAt(0);
                        // Removing the id makes a late AudioCaptured event for this capture find
                        // nothing and be ignored.
                        this.pendingOperations.Remove(audioClip.RequestId);
                    }

                    stillPending = 0 < this.operationsByTimeout.Count;
                }
            }

            if (stillPending)
            {
                ResetTimer();
            }

            if (ar != null && audioClip != null)
            {
                // The clip is returned with the timeout error, though its file fields are still
                // unset.
                ar.SetCompleted(new TimeoutException(Properties.Resources.CaptureAudioTimeout), audioClip);
                if (audioClip.EndCallback != null)
                {
                    sdkParent.BeginExternalDispatch(() => audioClip.EndCallback(ar));
                }
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// The disposer for the Audio API class
        /// </summary>
        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this); // Stop the garbage collection from calling the finaliser twice
        }

        /// <summary>
        /// The class disposer
        /// </summary>
        /// <param name="disposeManaged">Defines whether to attempt to free up managed resources too</param>
        private void OnDispose(bool disposeManaged)
        {
            // The finaliser passes false, so the timer is only disposed through Dispose.
            if (disposeManaged)
            {
                if (timeoutTimer != null)
                    timeoutTimer.Dispose();
            }
        }
        #endregion
    }
}
