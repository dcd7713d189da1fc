using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Obrotro.Cmp.Interop;
using Obrotro.Cmp.Properties;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Enables an ICA session to show and hide a picker control.
    /// </summary>
    /// <remarks>The methods in this interface operate on an object called a control. A control normally describes a clickable
    /// button, but might describe other things such as a list box. Clients can provide metadata that describes the
    /// appearance and behavior of the control. The client sends the control metadata to the Receiver (ICA engine).
    /// You can query the supplied control information to determine whether the client session supports this method.
    /// A call to ICMPDispatch.ShowPicker creates a local COM object that represents the control.
    /// Do not use this interface from a user's Windows session.</remarks>
    public class PickerControl
    {
        /// <summary>
        /// Identifies show picker async ops
        /// </summary>
        private const string ShowPickerAsyncTag = "showpicker";

        /// <summary>
        /// Identifies hide picker async ops
        /// </summary>
        private const string HidePickerAsyncTag = "hidepicker";

        /// <summary>
        /// Cached reference to parent object to access instance properties
        /// </summary>
        private readonly CmpApi sdkParent;

        /// <summary>
        /// Describe PickerCaps values managed by Receiver API.
        /// </summary>
        private enum PickerCaps
        {
            /// <summary>
            /// Enable picker control capability.
            /// </summary>
            CAP_PICKER_CONTROL_ENABLE = 0,

            /// <summary>
            /// Indicates whether the host supports giving a title to an instance of a picker control.
            /// </summary>
            CAP_PICKER_CONTROL_TITLE_FLAG = 1,
        };

        /// <summary>
        /// Cached value of CAP_PICKER_CONTROL_ENABLE from the last session.
        /// </summary>
        private bool capPickerSupported;

        /// <summary>
        /// Cached value of CAP_PICKER_CONTROL_TITLE_FLAG from the last session.
        /// </summary>
        private bool capSetPickerTitleSupported;

        /// <summary>
        /// Store for picker objects.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        private Dictionary<int, WeakReference> pickers = new Dictionary<int, WeakReference>();

        /// <summary>
        /// Guards the two capability flags and the pickers dictionary. These are touched by the COM
        /// state event, capability loading, disconnect handling and public callers, which may be on
        /// different threads.
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// Create new PickerControl object to manage specified parent SDK object.
        /// </summary>
        /// <param name="parent">The SDK object.</param>
        /// <remarks>
        /// Use the main SDK object's PickerControl property to obtain a PickerControl object
        /// rather than calling this constructor.
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Events are unregistered/disposed in the disconnect handler")]
        internal PickerControl(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            sdkParent = parent;
            // Both capability flags stay false until LoadCapabilities is raised, so a freshly
            // built object reports that it cannot display pickers.
            sdkParent.SessionManager.LoadCapabilities += this.SessionManager_LoadCapabilities;
            // A disconnect clears both flags, so a later session must load capabilities again
            // before any picker can be shown.
            sdkParent.SessionManager.SessionDisconnectedInternal += this.SessionManager_SessionDisconnectedInternal;
        }

        /// <summary>
        /// Initialise and validate this object
        /// </summary>
        internal void Initialise()
        {
            ((ICMPEvents_Event)sdkParent.SessionManager.RawCom).PickerControlStateChanged += this.CmpCom_PickerControlStateChanged;
        }

        /// <summary>
        /// Value indicating whether the host will display pickers.
        /// </summary>
        public bool CanDisplayPicker
        {
            get
            {
                bool result;
                // The lock pairs this read with LoadCapabilities and disconnect, which write both
                // flags under the same lock.
                lock (stateLock)
                {
                    result = capPickerSupported;
                }

                return result;
            }
        }

        /// <summary>
        /// Value indicating whether the host supports giving a title to an instance of a picker control.
        /// </summary>
        public bool CanSetPickerTitle
        {
            get
            {
                bool result;
                lock (stateLock)
                {
                    result = capSetPickerTitleSupported;
                }

                return result;
            }
        }

        /// <summary>
        /// Create a new picker.
        /// </summary>
        /// <param name="pickerItems">The picker item list to use for the new picker</param>
        /// <returns>A picker</returns>
        /// <exception cref="System.ArgumentNullException">pickerItems is null</exception>
        public Picker CreateNewPicker(IEnumerable<string> pickerItems)
        {
            if (pickerItems == null)
            {
                throw new ArgumentNullException("pickerItems");
            }

            // Dead entries are swept before adding, so the dictionary does not keep growing with
            // pickers the caller has dropped.
            this.PurgeOldPickers();

            Picker newPicker = new Picker(this.sdkParent, pickerItems);
            lock (stateLock)
            {
                // Only a weak reference is held, so this dictionary never keeps a picker alive.
                // Once the caller lets go and the picker is collected, notifications for its Id
                // are dropped. Indexer assignment replaces an entry with the same Id instead of
                // throwing.
                pickers[newPicker.Id] = new WeakReference(newPicker);
            }

            return newPicker;
        }

        /// <summary>
        /// Starts an asynchronous request to show a picker control.
        /// </summary>
        /// <param name="picker">The picker to display</param>
        /// <param name="endCallback">Method to invoke when action completes. May be null.</param>
        /// <returns>An <see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <remarks>If an error occurs, the CmpException describes the error encountered.</remarks>
        /// <exception cref="System.ArgumentNullException">A parameter is null.</exception>
        /// <exception cref="System.InvalidOperationException">Picker has already been shown</exception>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "Exception propogated via async data")]
        public IAsyncResult BeginShowPicker(Picker picker, Action<IAsyncResult> endCallback)
        {
            if (picker == null)
            {
                throw new ArgumentNullException("picker");
            }

            // Checked on the calling thread. A picker may be shown only once; to show it again,
            // use Clone, which gives a new Id with this flag cleared.
            if (picker.HasPickerBeenShown)
            {
                throw new InvalidOperationException(Resources.PickerAlreadyShown);
            }

            // The tag is what EndShowPicker passes to EndAsyncOperation, pairing this result with
            // that End method.
            CmpAsync ar = new CmpAsync(ShowPickerAsyncTag, picker);

            // Inside the dispatched delegate, every failure is recorded through SetCompleted
            // instead of being thrown to the caller of BeginShowPicker.
            this.sdkParent.BeginInternalDispatch(delegate
            {
                Exception error;
                // Availability and capability are checked when the delegate runs, not when Begin
                // was called, because the session may have disconnected or reloaded capabilities
                // in between.
                if (!this.sdkParent.SessionManager.IsCmpAvailable)
                {
                    error = new CmpException(Resources.CmpUnavailableExceptionMsg);
                }
                else if (!this.CanDisplayPicker)
                {
                    error = new NotSupportedException(Resources.PickerNotSupported);
                }
                else
                {
                    try
                    {
                        ICMPDispatch comObj = this.sdkParent.SessionManager.SafeCom as ICMPDispatch;
                        if (comObj != null)
                        {
                            CMP_DISPLAY_RECT layout = picker.CmpLayoutRect;
                            // When the host cannot show titles, null is passed, so the title is
                            // dropped without failing the call.
                            string title = this.CanSetPickerTitle ? picker.PickerTitle : null;
                            // Set before the COM call, so the picker counts as shown even when
                            // ShowPicker returns a failure code or throws. A retry then needs
                            // Clone.
                            picker.HasPickerBeenShown = true;
                            // This is the picker's own array, not a copy. Passing it by ref
                            // through a local means the call can replace only the local, never the
                            // field.
                            string[] items = picker.PickerItems;
                            int rc = comObj.ShowPicker(picker.Id, ref layout, picker.SelectedItemIndex, ref items, title);
                            if (CmpStatus.Succeeded(rc))
                            {
                                error = null;
                            }
                            else
                            {
                                error = new CmpCallFailedException(rc);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPDispatch.ShowPicker", rc);
                            }
                        }
                        else
                        {
                            error = new CmpException(Resources.ComInterfaceCastError("ICMPDispatch"));
                        }
                    }
                    catch (COMException ex)
                    {
                        // Only COMException is mapped to a CmpException here.
                        error = new CmpException(ex.Message, ex);
                    }
                }

                // Completion is recorded before the callback is queued, so a callback that calls
                // EndShowPicker finds the operation already completed.
                ar.SetCompleted(error);

                if (endCallback != null)
                {
                    // The user callback goes to the external dispatcher, so user code does not run
                    // on the internal dispatch.
                    this.sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Sets the position, size, and contents of a picker control.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResult"/> returned by <see cref="PickerControl.BeginShowPicker"/>.</param>
        /// <exception cref="System.ArgumentNullException">A parameter is null.</exception>
        /// <exception cref="System.ArgumentException">An <see cref="IAsyncResult"/> parameter was not valid for this type of operation.</exception>
        /// <exception cref="System.InvalidOperationException">The asynchronous operation has already completed.</exception>
        public void EndShowPicker(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, ShowPickerAsyncTag);
        }

        /// <summary>
        /// Sets the position, size, and contents of a picker control.
        /// </summary>
        /// <param name="picker">The picker to show</param>
        /// <remarks>If an error occurs, the CmpException describes the error encountered.</remarks>
        /// <exception cref="System.ArgumentNullException">picker is null.</exception>
        /// <exception cref="System.InvalidOperationException">The asynchronous operation has already completed.</exception>
        public void ShowPicker(Picker picker)
        {
            // Null and already-shown pickers throw here directly. Other errors reach the caller
            // only through EndShowPicker.
            var ar = this.BeginShowPicker(picker, null);
            this.EndShowPicker(ar);
        }

        /// <summary>
        /// Starts an asynchronous request to hide a picker control
        /// </summary>
        /// <param name="picker">The picker to hide.</param>
        /// <param name="endCallback">Method to invoke when action completes. May be null.</param>
        /// <returns>An <see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <remarks>If an error occurs, the CmpException describes the error encountered.</remarks>
        /// <exception cref="System.ArgumentNullException">A parameter is null.</exception>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "Exception propagated via async data")]
        public IAsyncResult BeginHidePicker(Picker picker, Action<IAsyncResult> endCallback)
        {
            if (picker == null)
            {
                throw new ArgumentNullException("picker");
            }

            // Hiding does not check HasPickerBeenShown, so a picker that was never shown still
            // reaches the COM HidePicker call with its Id.
            CmpAsync ar = new CmpAsync(HidePickerAsyncTag, picker);
            this.sdkParent.BeginInternalDispatch(delegate
            {
                Exception error;
                if (!this.sdkParent.SessionManager.IsCmpAvailable)
                {
                    error = new CmpException(Resources.CmpUnavailableExceptionMsg);
                }
                else if (!this.CanDisplayPicker)
                {
                    error = new NotSupportedException(Resources.PickerNotSupported);
                }
                else
                {
                    try
                    {
                        ICMPDispatch comObj = this.sdkParent.SessionManager.SafeCom as ICMPDispatch;
                        if (comObj != null)
                        {
                            int rc = comObj.HidePicker(picker.Id);
                            if (CmpStatus.Succeeded(rc))
                            {
                                error = null;
                            }
                            else
                            {
                                error = new CmpCallFailedException(rc);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPDispatch.HidePicker", rc);
                            }
                        }
                        else
                        {
                            error = new CmpException(Resources.ComInterfaceCastError("ICMPDispatch"));
                        }
                    }
                    catch (COMException ex)
                    {
                        error = new CmpException(ex.Message, ex);
                    }
                }

                ar.SetCompleted(error);

                if (endCallback != null)
                {
                    this.sdkParent.BeginExternalDispatch(() => endCallback(ar));
                }
            });

            return ar;
        }

        /// <summary>
        /// Hides the specified picker.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResult"/> returned by <see cref="PickerControl.BeginHidePicker"/>.</param>
        /// <exception cref="System.ArgumentNullException">A parameter is null.</exception>
        /// <exception cref="System.ArgumentException">An <see cref="IAsyncResult"/> parameter was not valid for this type of operation.</exception>
        /// <exception cref="System.InvalidOperationException">The asynchronous operation has already completed.</exception>
        public void EndHidePicker(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, HidePickerAsyncTag);
        }

        /// <summary>
        /// Hides the specified picker.
        /// </summary>
        /// <param name="picker">The picker to hide</param>
        /// <remarks>If an error occurs, the CmpException describes the error encountered.</remarks>
        /// <exception cref="System.ArgumentNullException">A parameter is null.</exception>
        public void HidePicker(Picker picker)
        {
            var ar = this.BeginHidePicker(picker, null);
            this.EndHidePicker(ar);
        }

        /// <summary>
        /// Receive notifications from receiver for picker.
        /// </summary>
        /// <param name="controlId">Control ID the notification is for</param>
        /// <param name="pickerFlags">Picker state</param>
        /// <param name="result">Result for operation</param>
        /// <param name="selectedItemIndex">Index of selected item</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catches object disposed error getting target.")]
        private void CmpCom_PickerControlStateChanged(int controlId, short pickerFlags, int result, short selectedItemIndex)
        {
            // Lookup, Notify and removal all run under one lock, so a concurrent purge or
            // CreateNewPicker cannot change the entry midway. Notify only queues its events, so no
            // user handler runs while this lock is held.
            lock (stateLock)
            {
                bool needsPurge = false;
                if (pickers.ContainsKey(controlId))
                {
                    WeakReference pickerRef = pickers[controlId];
                    try
                    {
                        if (pickerRef.IsAlive)
                        {
                            Picker picker = (Picker)pickerRef.Target;
                            // True means the picker is finished and its entry can go. For example,
                            // flags of exactly 1 (Visible) return false and keep it registered.
                            needsPurge = picker.Notify(result, pickerFlags, selectedItemIndex);
                        }
                        else
                        {
                            // The picker was collected, so there is nobody left to notify and the
                            // entry is dropped.
                            needsPurge = true;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // A failure reading the weak reference's target is treated like a
                        // collected picker.
                        needsPurge = true;
                    }
                }

                // An unknown controlId leaves needsPurge false, so the notification is ignored.
                if (needsPurge)
                {
                    pickers.Remove(controlId);
                }
            }

            // Also sweeps entries for any other pickers collected since the last sweep. This runs
            // after the lock above has been released.
            this.PurgeOldPickers();
        }

        /// <summary>
        /// Removes weak refs that no longer reference an object.
        /// </summary>
        private void PurgeOldPickers()
        {
            lock (stateLock)
            {
                // Cannot enumerate collection and remove items from that collection at the same time
                // So maintain a temporary list of items to remove.
                List<int> removeKeys = new List<int>();
                foreach (KeyValuePair<int, WeakReference> kvp in pickers)
                {
                    WeakReference pickerRef = kvp.Value;

                    // Remove weak references that no longer point to object that has been garbage collected
                    if (!pickerRef.IsAlive)
                    {
                        removeKeys.Add(kvp.Key);
                    }
                }

                // Apply changes to collection
                foreach (int removed in removeKeys)
                {
                    pickers.Remove(removed);
                }
            }
        }

        /// <summary>
        /// Handle notification that the receiver has some available capabilities
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void SessionManager_LoadCapabilities(object sender, EventArgs e)
        {
            /* Local Method Variables */
            bool pickerEnabled = false;
            bool titleSupported = false;
            // Every failure path leaves both flags false rather than keeping the previous
            // session's values.
            ICapabilities comObj = this.sdkParent.SessionManager.SafeCom as ICapabilities;
            if (comObj != null)
            {
                bool sourceCap;
                int rc = comObj.GetCapabilityBool(CMP_CAP_ID.CAPID_PICKER_CONTROL, (int)PickerCaps.CAP_PICKER_CONTROL_ENABLE, out sourceCap);
                // A failed query counts as unsupported, whatever was written to sourceCap.
                pickerEnabled = CmpStatus.Succeeded(rc) ? sourceCap : false;
                // Title support is queried only when pickers are enabled, so titleSupported is
                // never true while pickerEnabled is false.
                if (pickerEnabled)
                {
                    rc = comObj.GetCapabilityBool(CMP_CAP_ID.CAPID_PICKER_CONTROL, (int)PickerCaps.CAP_PICKER_CONTROL_TITLE_FLAG, out sourceCap);
                    titleSupported = CmpStatus.Succeeded(rc) ? sourceCap : false;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_PICKER_CONTROL_TITLE_FLAG", rc);
                    }
                }
                else
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_PICKER_CONTROL_ENABLE", rc);
                }
            }
            else
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            // Both flags are written together after all COM queries, so the lock is never held
            // across a COM call.
            lock (stateLock)
            {
                this.capPickerSupported = pickerEnabled;
                this.capSetPickerTitleSupported = titleSupported;
            }
        }

        /// <summary>
        /// Handle CMP session actually disconnecting.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event args</param>
        private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
        {
            lock (stateLock)
            {
                // After a disconnect, Begin calls fail with NotSupportedException until
                // capabilities load again. The CMP availability check comes first, though, so if
                // CMP is also unavailable that error wins.
                this.capPickerSupported = false;
                this.capSetPickerTitleSupported = false;
            }
        }
    }
}
