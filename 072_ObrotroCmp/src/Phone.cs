using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using IPhone = Obrotro.Cmp.Interop.IPhone;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Requests a dial on the session's device and completes each request when the device reports
    /// back, or fails it when the session disconnects.
    /// </summary>
    public class Phone
    {
        private const string StartCallAsyncTag = "startcall";

        private readonly CmpApi sdkParent;

        private bool capCanMakeCalls;

        private object stateLock = new object();

        /// <summary>
        /// Maps a call Id to its async result and state. An entry exists only while a request waits
        /// for PhoneCallStarted, and it is read and changed only under stateLock.
        /// </summary>
        private Dictionary<int, KeyValuePair<CmpAsync, PhoneCall>> pendingOperations = new Dictionary<int, KeyValuePair<CmpAsync, PhoneCall>>();

        internal Phone(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;

            // Register for events
            this.sdkParent.SessionManager.LoadCapabilities += this.SessionManager_LoadCapabilities;
            this.sdkParent.SessionManager.SessionDisconnectedInternal += this.SessionManager_SessionDisconnectedInternal;
        }

        /// <summary>
        /// Defines the different capabilities associated with phone calls
        /// </summary>
        private enum PhoneCaps
        {
            /// <summary>
            /// Whether initiating phone calls is possible
            /// </summary>
            [CapAttribute(CMP_CAP_ID = Interop.CMP_CAP_ID.CAPID_PHONE_CALL)]
            CAP_PHONE_CALL_ENABLE = 0
        }

        /// <summary>
        /// Can we make phone calls?
        /// </summary>
        public bool CanMakeCalls
        {
            get
            {
                bool result;

                // The flag is written by the capability and disconnect handlers, so reads take the
                // same lock.
                lock (this.stateLock)
                {
                    result = this.capCanMakeCalls;
                }

                return result;
            }
        }

        /// <summary>
        /// Hooks up the COM events
        /// </summary>
        internal void Initialise()
        {
            ((Interop.ICMPEvents_Event)this.sdkParent.SessionManager.RawCom).PhoneCallStarted += this.CmpCom_PhoneCallStarted;
        }

        /// <summary>
        /// Starts a phone call
        /// Expected to be completed by EndStartPhoneCall
        /// </summary>
        /// <param name="phoneNumber">The phone number to dial</param>
        /// <param name="endCallback">The callback invoked when the operation completes, or null</param>
        /// <returns>An IAsyncResult representing the response</returns>
        public IAsyncResult BeginStartPhoneCall(string phoneNumber, Action<IAsyncResult> endCallback)
        {
            // An empty number is rejected the same way as null.
            if (string.IsNullOrEmpty(phoneNumber))
            {
                throw new ArgumentNullException("phoneNumber");
            }

            // This Id is passed to the device and comes back as CallId in PhoneCallStarted, which
            // is how the event finds this request.
            PhoneCall state = new PhoneCall(this.sdkParent.IdGenerator.Generate()) { EndCallback = endCallback };
            CmpAsync ar = new CmpAsync(StartCallAsyncTag, state);

            // The checks run on the dispatch, so the caller gets the result back at once and any
            // error arrives only through it.
            this.sdkParent.BeginInternalDispatch(() =>
            {
                Exception ex;
                bool recorded = false;
                if (!this.sdkParent.SessionManager.IsCmpAvailable)
                {
                    ex = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                }
                else if (!this.CanMakeCalls)
                {
                    ex = new NotSupportedException(Properties.Resources.PhoneCallsNotSupported);
                }
                else
                {
                    // start the phone call
                    try
                    {
                        var phone = this.sdkParent.SessionManager.SafeCom as IPhone;
                        if (phone != null)
                        {
                            // record the pending operation
                            lock (this.stateLock)
                            {
                                // Recorded before dialling so that a PhoneCallStarted event for
                                // this Id finds the entry even if it arrives before StartPhoneCall
                                // returns.
                                this.pendingOperations[state.Id] = new KeyValuePair<CmpAsync, PhoneCall>(ar, state);
                                recorded = true;
                            }

                            int rc = phone.StartPhoneCall(phoneNumber, state.Id);
                            if (CmpStatus.Succeeded(rc))
                            {
                                // success - the CallStarted event will be the indication we've completed
                                ex = null;
                            }
                            else
                            {
                                // failure straight away
                                ex = new CmpCallFailedException(rc);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "IPhone.StartPhoneCall", rc);
                            }
                        }
                        else
                        {
                            ex = new CmpException(Properties.Resources.ComInterfaceCastError("IPhone"));
                        }
                    }
                    catch (COMException cmpe)
                    {
                        ex = new CmpException(cmpe.Message, cmpe);
                    }
                }

                // handle completion via error
                if (ex != null)
                {
                    // Without this, a failed request would stay pending and be completed again on
                    // disconnect. If the error came before the entry was added, Remove is not
                    // called; if the entry is already gone, the request was completed elsewhere.
                    lock (this.stateLock)
                    {
                        if (recorded && !this.pendingOperations.Remove(state.Id))
                        {
                            return;
                        }
                    }

                    // Completed before the callback is queued, so the callback's EndStartPhoneCall
                    // sees a finished result.
                    ar.SetCompleted(ex);

                    // call the callback
                    if (endCallback != null)
                    {
                        this.sdkParent.BeginExternalDispatch(() => 
                        { 
                            endCallback(ar); 
                        });
                    }
                }
            });

            return ar;
        }

        /// <summary>
        /// Called to indicate the completion of an asynchronous call invoked by BeginStartPhoneCall
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult representing the operation</param>
        public void EndStartPhoneCall(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, Phone.StartCallAsyncTag);
        }

        /// <summary>
        /// Starts a phone call. Suspends the caller until the phone call is complete.
        /// Invalid to call this method from the CallbackThread as will deadlock.
        /// </summary>
        /// <param name="phoneNumber">The phone number to dial</param>
        public void StartPhoneCall(string phoneNumber)
        {
            // Dial without callback -> will block until call is started (or has failed to start)
            IAsyncResult ar = this.BeginStartPhoneCall(phoneNumber, null);

            // Block, wait for call to complete
            this.EndStartPhoneCall(ar);
        }

        #region private methods

        private void CmpCom_PhoneCallStarted(int rc, int CallId)
        {
            // Handle the phone call starting event
            KeyValuePair<CmpAsync, PhoneCall> pendingOperation;

            // Taking the entry out under the lock means only one of this event and the disconnect
            // handler can complete a request.
            lock (this.stateLock)
            {
                if (this.pendingOperations.ContainsKey(CallId))
                {
                    pendingOperation = this.pendingOperations[CallId];
                    this.pendingOperations.Remove(CallId);
                }
                else
                {
                    // An unknown Id means the request already failed or was cleared by a
                    // disconnect, so the event is ignored.
                    pendingOperation = new KeyValuePair<CmpAsync, PhoneCall>(null, null);
                }
            }

            // complete only a found operation
            if (pendingOperation.Key != null)
            {
                {
                    var ar = pendingOperation.Key;
                    var phoneCall = pendingOperation.Value;

                    Exception ex = null;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        // failed
                        ex = new CmpCallFailedException(rc);
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "IPhone.StartPhoneCall", rc);
                    }

                    ar.SetCompleted(ex);

                    // call the callback
                    if (phoneCall.EndCallback != null)
                    {
                        this.sdkParent.BeginExternalDispatch(() => { phoneCall.EndCallback(ar); });
                    }
                }
            }
        }

        private void SessionManager_LoadCapabilities(object sender, EventArgs e)
        {
            // Query capabilities when new session
            bool capCanMakeCalls = false;

            var capsCom = this.sdkParent.SessionManager.SafeCom as Interop.ICapabilities;
            if (capsCom != null)
            {
                bool cap;
                int rc = capsCom.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_PHONE_CALL, 0/* support 1 call at a time */, out cap);
                // A failed query is treated the same as "cannot make calls".
                capCanMakeCalls = CmpStatus.Succeeded(rc) ? cap : false;
            }
            else
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // Update capability states while locked
            lock (this.stateLock)
            {
                this.capCanMakeCalls = capCanMakeCalls;
            }
        }

        private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
        {
            // NB Modifying state while locked
            List<KeyValuePair<CmpAsync, PhoneCall>> asyncOps;

            // Entries are copied and cleared under the lock. They are completed outside it, so
            // SetCompleted and the callbacks never run while stateLock is held.
            lock (this.stateLock)
            {
                asyncOps = this.pendingOperations.Values.ToList();
                this.pendingOperations.Clear();
            }

            // Unblock any pending calls and fail them
            foreach (var entry in asyncOps)
            {
                {
                    var ar = entry.Key;
                    var phoneCall = entry.Value;

                    ar.SetCompleted(new CmpException(Properties.Resources.DisconnectWaitingForAsyncCompletion("StartPhoneCall"))); // failed

                    // call the callback
                    if (phoneCall.EndCallback != null)
                    {
                        this.sdkParent.BeginExternalDispatch(() => { phoneCall.EndCallback(ar); });
                    }
                }
            }

            // Clear settings
            lock (this.stateLock)
            {
                // CanMakeCalls then stays false until LoadCapabilities runs for the next session.
                if (this.capCanMakeCalls)
                {
                    this.capCanMakeCalls = false;
                }
            }
        }

        #endregion

        private class PhoneCall
        {
            public PhoneCall(int id)
            {
                this.Id = id;
            }

            public int Id
            {
                get;
                private set;
            }

            public Action<IAsyncResult> EndCallback
            {
                get;
                set;
            }
        }
    }
}
