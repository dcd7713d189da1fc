/*
 * Detects session connect, disconnect and lock changes and raises them as the Connected,
 * Disconnected and Locked events through CmpApi.BeginInternalDispatch, picking one source at
 * construction. If an ObrotroMobile session opens, its SessionStateChanged callback is used;
 * otherwise, if the Pica install registry key exists, a background thread reads and waits on a
 * named shared-memory cache and its named change event; otherwise SystemEvents.SessionSwitch is
 * used. On the cache path each reading is compared with the previous one, and events are raised
 * only on connect or disconnect transitions. Disposal signals a cancel event that wakes the
 * thread's wait, then joins it; Disconnect and Logoff act on the current session.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using Obrotro.Cmp.Interop;
using Microsoft.Win32;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Class to encapsulate the XenDesktop hot cache and event objects.
    /// </summary>
    internal class SessionEvents : IDisposable
    {
        /// <summary>
        /// Values are the raw numbers read from the ResultantSdkState field; a number outside these
        /// members makes BlockingWaitForResultantPicaState report a failed read.
        /// </summary>
        private enum PicaResultantState : uint // Keep in sync with the PICA_RESULTANT_STATE enum
        {
            Offline = 0,
            Available = 1,
            Listening = 2,
            Connected = 3,
            Disconnected = 4,
            ConsoleLoggedIn = 5,
            Active = 6,
            Reconnecting = 7
        }

        // Needs to match native layout - is only a subset of all defined fields.
        private struct XenDesktopHotCacheLayout
        {
            /// <summary>
            /// Field order fixes the offsets Marshal.OffsetOf returns below, so fields must not be
            /// reordered or removed. With default sequential layout and 4-byte ints,
            /// IsIcaSessionRunning is at offset 0 and ResultantSdkState, the 33rd field, is at 32 *
            /// 4 = 128. No field after ResultantSdkState is read here.
            /// </summary>
            public int IsIcaSessionRunning;
            public int PorticaState;
            public int ConnectionId;
            public int MinOutstandingBufferLimit;
            public int MaxOutstandingBufferLimit;
            public int MaxOutstandingMillisecs;
            public int SndRecSleep;
            public int FastAcknowledge;
            public int SendSilence;
            public int CallbackDelta;
            public int EnableAdaptiveBuffer;
            public int EnablePCMGovernor;
            public int PCMOutputFormat;
            public int PCMSamplesPerSec;
            public int PCMChannels;
            public int PCMBitsPerSample;
            public int ClientAudioQuality;
            public int ClientAudioQualityPolicy;
            public int PolicyDisableClientAudioMapping;
            public int PolicyTurnOnClientAudioMicrophone;
            public int PrintSessionState;
            public int PolicyTurnOffWallpaper;
            public int PolicyTurnOffMenuWindowAnimation;
            public int PolicyDoNotShowWindowContentsWhileDragging;
            public int SpeedScreenMultimediaEnabled;
            public int SpeedScreenMultimediaShadowDisable;
            public int SpeedScreenMultimediaUseDefaultBufferSize;
            public int SpeedScreenMultimediaUserBufferSize;
            public int IsSmartCard;
            public int PolicyTurnOnClientAudioMicrophonePolicyState;
            public int SessionId;
            public int IcaSessionId;
            public int ResultantSdkState;
            public int SessionLoggedOn;
            public int ConnectTimeLo;
            public int ConnectTimeHi;
            public int DisconnectTimeLo;
            public int DisconnectTimeHi;
            public int LogonTimeLo;
            public int LogonTimeHi;
        }

        /// <summary>
        /// Event fired when the connect event is detected.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Event fired when the disconnect event is detected.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Event fired when the locked event is detected.
        /// </summary>
        public event EventHandler Locked;

        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE; only whether the key exists matters, and its existence
        /// selects the hot-cache path when no ObrotroMobile session could be opened.
        /// </summary>
        private const string PicaInstallKey = @"Software\Obrotro\Portica\install";

        /// <summary>
        /// The Global\ prefix puts these kernel object names in the global namespace, so the
        /// mapping and events are found from any session.
        /// </summary>
        private const string XenDesktopHotCacheMemName = @"Global\PicaHotCache";
        private const string XenDesktopHotCacheEventName = @"Global\PicaHotCacheEvent";
        private const string XenDesktopDisconnectEventName = @"Global\PicaDisconnectEvent";

        /// <summary>
        /// SM_REMOTESESSION is the GetSystemMetrics index that returns non-zero in a remote
        /// session; -1 and a zero server handle are the WTS values for the current session on the
        /// local server.
        /// </summary>
        private const Int32 SM_REMOTESESSION = 0x1000;
        private const Int32 WTS_CURRENT_SESSION = -1;
        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        /// <summary>
        /// Computed once from the struct layout: 128 for ResultantSdkState and 0 for
        /// IsIcaSessionRunning, passed as byte offsets into the mapped view.
        /// </summary>
        private static readonly IntPtr ResultantSdkStateOffset = Marshal.OffsetOf(typeof(XenDesktopHotCacheLayout), "ResultantSdkState");
        private static readonly IntPtr IsIcaSessionRunningOffset = Marshal.OffsetOf(typeof(XenDesktopHotCacheLayout), "IsIcaSessionRunning");
 
        /// <summary>
        /// Timeout.Infinite is -1 ms, which WaitAny treats as waiting with no time limit; NoWait
        /// makes the read return at once.
        /// </summary>
        private static readonly TimeSpan InfiniteWait = TimeSpan.FromMilliseconds(Timeout.Infinite);
        private static readonly TimeSpan NoWait = TimeSpan.FromMilliseconds(0);

        /// <summary>
        /// Slots in waitHandles. WaitAny returns the lowest signaled index, so when cancel and a
        /// cache change are both signaled, the cancel at slot 0 wins and the read is abandoned.
        /// </summary>
        private const int CancelEventIndex = 0;
        private const int HotCacheChangedIndex = 1;
        
        /// <summary>
        /// Both flags are set once in the constructor; isXenDesktop is computed even when the
        /// ObrotroMobile session opened, and it still selects the branch Disconnect takes.
        /// </summary>
        private readonly CmpApi cmpApi;
        private readonly Boolean isCmpAvailable;
        private readonly Boolean isXenDesktop;

        /// <summary>
        /// Each thread has its own copy of these handles. They are opened and closed inside a
        /// single HotCacheGetUInt32 call, so the background thread and a thread calling Disconnect
        /// never touch each other's handles.
        /// </summary>
        [ThreadStatic]
        private static EventWaitHandle hotCacheChanged;
        /// <summary>
        /// Created only on the hot-cache path. It is manual-reset, so once set during disposal it
        /// stays signaled for every later wait.
        /// </summary>
        private EventWaitHandle cancelWaitEvent = null;
        [ThreadStatic]
        private static EventWaitHandle[] waitHandles;

        [ThreadStatic]
        private static IntPtr hotCacheMemMappedFile;
        [ThreadStatic]
        private static IntPtr hotCacheViewOfFile;

        /// <summary>
        /// Null until the first state is read, so that first reading sets a baseline without
        /// raising an event.
        /// </summary>
        private Boolean? isConnected = null;
        private PicaResultantState lastState = PicaResultantState.Offline;
        
        private Thread xdEventThread = null;
        /// <summary>
        /// 0 while live, 1 once disposal starts. It is swapped with Interlocked so OnDispose runs
        /// once even if Dispose and the finalizer race, and the event thread's loop reads it the
        /// same way.
        /// </summary>
        private Int32 disposed = 0;

        /// <summary>
        /// Assigned by IsCmpAvailable during construction and cleared to null when OpenSession does
        /// not succeed.
        /// </summary>
        private ObrotroMobile cmpCom2 = null;

        /// <summary>
        /// Initializes a new instance of the SessionEvents class.
        /// </summary>
        /// <param name="apiRef">The CmpApi instance.</param>
        public SessionEvents(CmpApi apiRef)
        {
            // Rejected early because every event raise goes through cmpApi's dispatcher.
            if (apiRef == null)
            {
                throw new ArgumentNullException("apiRef");
            }

            cmpApi = apiRef;

            // IsCmpAvailable must run before the handler is attached below, since it is what
            // assigns cmpCom2.
            isCmpAvailable = IsCmpAvailable();
            isXenDesktop = IsXenDesktop();

            if (isCmpAvailable)
            {
                Diagnostics.TraceInfo(MethodBase.GetCurrentMethod(), "CMP detected");
                cmpCom2.SessionStateChanged += CmpCom_SessionStateChanged;
            }
            else if (isXenDesktop)
            {
                Diagnostics.TraceInfo(MethodBase.GetCurrentMethod(), "XenDesktop detected");

                // Must exist before the thread starts, because OpenHotCache puts it into
                // waitHandles on that thread.
                cancelWaitEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
                xdEventThread = new Thread(CheckForEvents);
                xdEventThread.Start();
            }
            else
            {
                Diagnostics.TraceInfo(MethodBase.GetCurrentMethod(), "No XenDesktop, using XenApp event detection.");
                // SystemEvents is static, so this handler keeps the instance reachable until
                // OnDispose removes it.
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            }
        }

        /// <summary>
        /// Unsealed class Finalizer.
        /// </summary>
        ~SessionEvents()
        {
            // Same work as Dispose; OnDispose does not vary its steps by the flag.
            OnDispose(false);
        }

        /// <summary>
        /// Dispose of any native resources.
        /// </summary>
        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this);
        }

        private void OnDispose(Boolean disposeManaged)
        {
            // Only the first caller swaps 0 to 1 and proceeds; every later call returns at once.
            if (Interlocked.CompareExchange(ref disposed, 1, 0) != 0)
            {
                return;
            }
            
            // Removing a handler that was never attached has no effect, so this runs on every
            // path.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;

            if (cmpCom2 != null)
            {
                cmpCom2.CloseSession();
                cmpCom2 = null;
            }

            if (xdEventThread != null)
            {
                // Setting the cancel event makes the thread's WaitAny return slot 0; disposed is
                // already 1, so the loop then exits and Join returns. The event is closed only
                // after the join because the thread may still be waiting on it.
                cancelWaitEvent.Set();
                xdEventThread.Join();
                xdEventThread = null;
            }

            if (cancelWaitEvent != null)
            {
                cancelWaitEvent.Close();
                cancelWaitEvent = null;
            }
        }

        /// <summary>
        /// Attempts to disconnect from the session.
        /// </summary>
        public Boolean Disconnect()
        {
            // Reads IsIcaSessionRunning without waiting. A failed read returns false; a zero value
            // returns true because there is nothing to disconnect; a non-zero value signals the
            // named disconnect event.
            if (isXenDesktop)
            {
                UInt32 val = 0;
                if (HotCacheGetUInt32(IsIcaSessionRunningOffset.ToInt32(), false, NoWait, out val))
                {
                    Boolean isIcaSessionRunning = Convert.ToBoolean(val);

                    if (isIcaSessionRunning)
                    {
                        try
                        {
                            // Modify rights are what Set requires; true is returned as soon as the
                            // event is set, and any of the exceptions below is traced and leads to
                            // false.
                            using (EventWaitHandle disconnectEvent = EventWaitHandleAcl.OpenExisting(XenDesktopDisconnectEventName, EventWaitHandleRights.Modify))
                            {
                                disconnectEvent.Set();
                                return true;
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
                        }
                        catch (WaitHandleCannotBeOpenedException ex)
                        {
                            Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
                        }
                        catch (System.IO.IOException ex)
                        {
                            Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
                        }

                        return false;
                    }

                    return true;
                }

                return false;
            }
            else
            {
                // Only a remote session is disconnected; bWait false returns without waiting, and
                // the API's success flag is returned. A local session returns true unchanged.
                if (NativeMethods.GetSystemMetrics(SM_REMOTESESSION) != 0)
                {
                    return NativeMethods.WTSDisconnectSession(WTS_CURRENT_SERVER_HANDLE, WTS_CURRENT_SESSION, false);
                }

                return true;
            }            
        }

        /// <summary>
        /// Attempts to logoff from the session.
        /// </summary>
        public Boolean Logoff()
        {
            // Logs off the current session without waiting and returns the API's success flag.
            return NativeMethods.WTSLogoffSession(WTS_CURRENT_SERVER_HANDLE, WTS_CURRENT_SESSION, false);
        }

        /// <summary>
        /// Returns true only when OpenSession returns a success code; any exception is traced and
        /// gives false.
        /// </summary>
        private Boolean IsCmpAvailable()
        {
            try
            {
                cmpCom2 = new ObrotroMobile();

                Int32 hr = cmpCom2.OpenSession();

                if (!CmpStatus.Succeeded(hr))
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ISession.OpenSession", hr);
                    cmpCom2 = null;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Opens the key only to test for it and disposes the handle at once. A missing key or any
        /// of the caught exceptions gives false.
        /// </summary>
        private Boolean IsXenDesktop()
        {
            RegistryKey localMachine = Registry.LocalMachine;

            try
            {
                using (var picaKey = localMachine.OpenSubKey(PicaInstallKey))
                {
                    if (picaKey != null)
                    {
                        return true;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }
            catch (System.Security.SecurityException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Only remote connect, remote disconnect and lock map to events; every other reason, such
        /// as console connect or unlock, is ignored.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.RemoteConnect)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Connected, this, EventArgs.Empty);
                });
            }
            else if (e.Reason == SessionSwitchReason.RemoteDisconnect)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Disconnected, this, EventArgs.Empty);
                });
            }
            else if (e.Reason == SessionSwitchReason.SessionLock)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Locked, this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// Each pass reads the current state without waiting and uses it as the baseline, then
        /// waits for a value that differs. Example: a first read of Active (6) followed by change
        /// signals that still read 6 keeps waiting; a later read of Disconnected (4) passes 4 to
        /// UpdateState. A cancel, timeout or bad read leaves gotState false, which ends the inner
        /// wait.
        /// </summary>
        private void CheckForEvents()
        {
            while (Interlocked.CompareExchange(ref disposed, 0, 0) == 0)
            {
                PicaResultantState state = PicaResultantState.Offline;

                // First determine the current state (don't wait for an update though)

                Boolean gotState = BlockingWaitForResultantPicaState(false, NoWait, out state);
                if (gotState)
                {
                    UpdateState(state);
                    
                    // Now wait for an update

                    PicaResultantState updatedState = PicaResultantState.Offline;

                    do
                    {
                        gotState = BlockingWaitForResultantPicaState(true, InfiniteWait, out updatedState);
                    }
                    while (gotState && (updatedState == state));

                    if (gotState)
                    {
                        UpdateState(updatedState);
                    }
                }

                if (!gotState)
                {
                    // Pauses before retrying when the cache could not be opened or read, so a
                    // missing cache is polled about every 50 ms rather than in a tight loop.
                    Thread.Sleep(50);
                }
            }

            Diagnostics.TraceInfo(MethodBase.GetCurrentMethod(), "Event detection thread ending.");
        }

        /// <summary>
        /// A connectedness change is traced; Connected fires only when entering Connected or
        /// Active, and Disconnected fires only for exactly Disconnected while connected. Other
        /// states such as Reconnecting (7) or Offline (0) leave isConnected true. Example: 6, 7, 6
        /// raises nothing; 6, 4, 3 raises Disconnected then Connected.
        /// </summary>
        private void UpdateState(PicaResultantState state)
        {
            if (IsConnectedState(state) != (isConnected ?? false))
            {
                Diagnostics.TraceInfo(MethodBase.GetCurrentMethod(), "PICA state: {0}, is connected: {1}, was connected: {2}", state, IsConnectedState(state), isConnected ?? false);
            }

            if (isConnected != null)
            {
                if (IsConnectedState(state) && !isConnected.Value)
                {
                    isConnected = true; 

                    cmpApi.BeginInternalDispatch(() =>
                    {
                        EventExtensions.Raise(Connected, this, EventArgs.Empty);
                    });
                }
                else if ((state == PicaResultantState.Disconnected) && isConnected.Value)
                {
                    isConnected = false;

                    cmpApi.BeginInternalDispatch(() =>
                    {
                        EventExtensions.Raise(Disconnected, this, EventArgs.Empty);
                    });
                }
            }
            else
            {
                // First notification

                if (IsConnectedState(state))
                {
                    isConnected = true;
                }
                else
                {
                    isConnected = false;
                }
            }
    
            lastState = state;
        }

        /// <summary>
        /// Only Connected (3) and Active (6) count as connected.
        /// </summary>
        private static Boolean IsConnectedState(PicaResultantState state)
        {
            return (state == PicaResultantState.Connected) || (state == PicaResultantState.Active);
        }

        /// <summary>
        /// Opens the cache, optionally waits on cancel or change, reads 4 bytes at offset, and
        /// always closes in the finally even after a partial open. With waitForChange false the
        /// wait handles are not consulted. Returns false on open failure, cancel, timeout or access
        /// violation.
        /// </summary>
        private Boolean HotCacheGetUInt32(Int32 offset, Boolean waitForChange, TimeSpan timeout, out UInt32 output)
        {
            Boolean success = false;
            output = (UInt32)0;

            Boolean opened = OpenHotCache();

            try
            {
                if (opened)
                {
                    Boolean result = true;

                    if (waitForChange)
                    {
                        // Wait for the PICA hot cache to change
                        Int32 index = EventWaitHandle.WaitAny(waitHandles, timeout);
                        result = (index == HotCacheChangedIndex);
                    }
                 
                    if (result)
                    {
                        try
                        {
                            // The signed read is reinterpreted as unsigned; for example -1 becomes
                            // 4294967295, which is not a defined state and is treated as a failed
                            // read.
                            output = unchecked((UInt32)Marshal.ReadInt32(hotCacheViewOfFile, offset));
                            success = true;
                        }
                        catch (AccessViolationException)
                        {
                        }
                    }
                }
            }
            finally
            {
                CloseHotCache();
            }

            return success;
        }

        /// <summary>
        /// On a failed read or an undefined value, state is set to Offline and false is returned.
        /// </summary>
        private Boolean BlockingWaitForResultantPicaState(Boolean wait, TimeSpan timeout, out PicaResultantState state)
        {
            UInt32 rawState = 0; // The value that comes from the PICA hot cache page
            Boolean success = HotCacheGetUInt32(ResultantSdkStateOffset.ToInt32(), wait, timeout, out rawState);

            if (success && Enum.IsDefined(typeof(PicaResultantState), rawState))
            {
                state = (PicaResultantState)rawState;
                return true;
            }
            else
            {
                state = PicaResultantState.Offline;
                return false;
            }
        }

       /// <summary>
       /// The event is opened with Synchronize rights only, which is enough to wait on it. A size
       /// of 0 maps the view from the start to the end of the mapping. Success needs both native
       /// handles non-zero; anything opened before a failure is released by CloseHotCache, which
       /// the caller always runs.
       /// </summary>
       private Boolean OpenHotCache()
        {
            Boolean success = false;
            
            try
            {
                hotCacheChanged = EventWaitHandleAcl.OpenExisting(XenDesktopHotCacheEventName, EventWaitHandleRights.Synchronize);

                waitHandles = new EventWaitHandle[2];
                waitHandles[CancelEventIndex] = cancelWaitEvent;
                waitHandles[HotCacheChangedIndex] = hotCacheChanged;

                hotCacheMemMappedFile = NativeMethods.OpenFileMapping(FileMapProtection.Read, false, XenDesktopHotCacheMemName);

                if (IntPtr.Zero != hotCacheMemMappedFile)
                {
                    hotCacheViewOfFile = NativeMethods.MapViewOfFile(hotCacheMemMappedFile, FileMapProtection.Read, 0, 0, 0);

                    if (IntPtr.Zero != hotCacheViewOfFile)
                    {
                        success = true;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }
            catch (System.IO.IOException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "{0}: {1}", ex.GetType(), ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Each handle is released and reset, so calling this again or after a failed open does
        /// nothing extra. waitHandles still refers to the closed event until the next OpenHotCache
        /// rebuilds it.
        /// </summary>
        private void CloseHotCache()
        {
            if (hotCacheChanged != null)
            {
                hotCacheChanged.Close();
                hotCacheChanged = null;
            }

            if (IntPtr.Zero != hotCacheViewOfFile)
            {
                NativeMethods.UnmapViewOfFile(hotCacheViewOfFile);
                hotCacheViewOfFile = IntPtr.Zero;
            }

            if (IntPtr.Zero != hotCacheMemMappedFile)
            {
                NativeMethods.CloseHandle(hotCacheMemMappedFile);
                hotCacheMemMappedFile = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Handle the COM Session State events
        /// </summary>
        /// <param name="state">The new CMP Session state</param>
        void CmpCom_SessionStateChanged(CMP_SESSION_STATE state)
        {
            // Only the connected, disconnected and locked states raise events; any other state is
            // ignored.
            if (state == CMP_SESSION_STATE.CMP_SESSION_STATE_CONNECTED)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Connected, this, EventArgs.Empty);
                });
            }
            else if (state == CMP_SESSION_STATE.CMP_SESSION_STATE_DISCONNECTED)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Disconnected, this, EventArgs.Empty);
                });
            }
            else if (state == CMP_SESSION_STATE.CMP_SESSION_STATE_LOCKED)
            {
                cmpApi.BeginInternalDispatch(() =>
                {
                    EventExtensions.Raise(Locked, this, EventArgs.Empty);
                });
            }
        }
    }
}
