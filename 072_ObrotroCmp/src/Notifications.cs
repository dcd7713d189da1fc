namespace Obrotro.Cmp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Notification-related functionality exposed by <see cref="CmpApi"/>.
    /// </summary>
    public class Notifications
    {
        private const string NotifyUserAsyncTag = "notifyuser";

        private readonly CmpApi sdkParent;

        private bool capNotificationsEnabled;
        private bool capLightNotificationsSupported;
        private bool capVibrateNotificationsSupported;
        private bool capAudioNotificationsSupported;
        private bool capTextNotificationsSupported;

        /// <summary>
        /// Guards the capability flags and pendingOperations. These are touched by the dispatcher
        /// thread, the COM event thread and session events.
        /// </summary>
        private Object stateLock = new Object();
        private Dictionary<int, KeyValuePair<CmpAsync, PendingNotification>> pendingOperations =
            new Dictionary<int, KeyValuePair<CmpAsync, PendingNotification>>();

        /// <summary>
        /// Initialises a new instance of the <see cref="Notifications"/> class.
        /// </summary>
        /// <param name="parent">Reference to the <see cref="CmpApi"/> within which this instance is created.</param>
        internal Notifications(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.sdkParent = parent;

            // Must do the Event Handler registration in constructor otherwise we cannot receive the LoadCapabilities event
            this.sdkParent.SessionManager.LoadCapabilities += this.SessionManager_LoadCapabilities;
            this.sdkParent.SessionManager.SessionDisconnectedInternal += this.SessionManager_SessionDisconnectedInternal;
        }

        #region Initialization

        /// <summary>
        /// Called from <see cref="CmpApi"/> following creation of a <see cref="Notifications"/> instance.
        /// </summary>
        /// <remarks>Should only be invoked by the <see cref="CmpApi"/>.</remarks>
        internal void Initialise()
        {
            // Register for notifications
            ((Interop.ICMPEvents_Event)(object)this.sdkParent.SessionManager.RawCom).UserNotified += this.CmpCom_UserNotified;
        }

        #endregion

        #region Notification capabilities

        /// <summary>
        /// Gets a value determining whether any type of notifications from the current Receiver instance can presented to an end-user for the current session.
        /// </summary>
        /// <remarks>
        /// <para>After a Receiver has been initialized but not yet connected to a desktop or application (i.e. before a session has been created or after a session has ended), it is not in a position to ascertain whether it can notify users. Accordingly, for that state, this property will return <c>False</c>.</para>
        /// </remarks>
        /// <returns><c>True</c> if notifications can be received by an end-user for the current session, <c>False</c> otherwise.</returns>
        public bool CanNotifyUser
        {
            get
            {
                bool supportsAnyNotificationType;
                lock (this.stateLock)
                {
                    supportsAnyNotificationType = this.capNotificationsEnabled;
                }
                return supportsAnyNotificationType;
            }
        }

        /// <summary>
        /// Determines whether the current Receiver instance supports the supplied notification type for the current session.
        /// </summary>
        /// <param name="type">The type of notification that is required.</param>
        /// <remarks>
        /// <para>If <paramref name="type"/> combines several flags, every one of them must be supported for the method to return <c>True</c>.
        /// For consistency, <c>IsNotificationTypeSupported(NotificationTypes.None)</c> always returns <c>True</c>.</para>
        /// <para>After a Receiver has been initialized but not yet connected to a desktop or application (i.e. before a session has been created or after a session has ended), it is not in a position to ascertain whether it can notify users. Accordingly, for that state, this method will return <c>False</c> for any <paramref name="type"/> other than <c>NotificationTypes.None</c>.</para>
        /// </remarks>
        /// <returns><c>True</c> if all of the supplied notification types can be received by an end-user for the current session, <c>False</c> otherwise.</returns>
        public bool IsNotificationTypeSupported(NotificationTypes type)
        {
            // Starts at true so that NotificationTypes.None, which tests no flags, returns True.
            // Each further check runs only while every flag tested so far is supported. For
            // example, Audio|Vibrate on a device with only Audio gives False.
            var isSupported = true;

            lock (this.stateLock)
            {
                if ((type & NotificationTypes.Audio) == NotificationTypes.Audio)
                {
                    isSupported = this.capAudioNotificationsSupported;
                }
                if ((isSupported) && ((type & NotificationTypes.Light) == NotificationTypes.Light))
                {
                    isSupported = this.capLightNotificationsSupported;
                }
                if ((isSupported) && ((type & NotificationTypes.Text) == NotificationTypes.Text))
                {
                    isSupported = this.capTextNotificationsSupported;
                }
                if ((isSupported) && ((type & NotificationTypes.Vibrate) == NotificationTypes.Vibrate))
                {
                    isSupported = this.capVibrateNotificationsSupported;
                }
            }

            return isSupported;
        }

        #endregion

        #region Notify user


        /// <summary>
        /// Starts an asynchronous notification and returns at once. The actual work runs on the
        /// internal dispatcher. endCallback may be null, and when it is given it is invoked through
        /// the external dispatcher exactly once: after the device reports, on an early failure or
        /// rejection, or on disconnect.
        /// </summary>
        public IAsyncResult BeginNotifyUser(
            NotificationTypes notificationType, string notificationText, Action<IAsyncResult> endCallback)
        {
            // Text is only required when the Text flag is set. An empty string is rejected in the
            // same way as null.
            if (((notificationType & NotificationTypes.Text) == NotificationTypes.Text) &&
                String.IsNullOrEmpty(notificationText))
            {
                throw new ArgumentNullException("notificationText");
            }

            // The generated id is the key shared with the device. UserNotified reports this same
            // id, so it must be unique among requests that are pending at the same time.
            var pendingOp = new PendingNotification(this.sdkParent.IdGenerator.Generate())
            {
                EndCallback = endCallback
            };

            var ar = new CmpAsync(NotifyUserAsyncTag, pendingOp);
            this.sdkParent.BeginInternalDispatch(() =>
            {
                var notificationRejected = false;
                var registered = false;

                Exception failure;
                if (!this.sdkParent.SessionManager.IsCmpAvailable)
                {
                    failure = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
                }
                else if ((notificationType == NotificationTypes.None) || !this.IsAnyNotificationTypeSupported(notificationType))
                {
                    // No need to go through the interop, report immediate 'success'
                    failure = null;
                    // Rejected requests complete with no failure, so the caller sees success even
                    // though nothing was shown. Use IsNotificationTypeSupported beforehand to
                    // distinguish the two cases.
                    notificationRejected = true;
                }
                else
                {
                    try
                    {
                        var notificationInterface = this.sdkParent.SessionManager.SafeCom as Interop.INotification;
                        if (null != notificationInterface)
                        {
                            lock (this.stateLock)
                            {
                                // Register before calling NotifyUser, because the UserNotified
                                // event can arrive on another thread before NotifyUser returns. If
                                // the entry were added afterwards, that early completion would
                                // find no entry and the caller would never be completed.
                                this.pendingOperations[pendingOp.Id] = new KeyValuePair<CmpAsync, PendingNotification>(ar, pendingOp);
                                registered = true;
                            }

                            var retVal = notificationInterface.NotifyUser(pendingOp.Id,
                                LocalToCmpFlags(notificationType), notificationText);
                            if (CmpStatus.Succeeded(retVal))
                            {
                                failure = null;
                            }
                            else
                            {
                                failure = new CmpCallFailedException(retVal);
                                Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "INotification.NotifyUser",
                                    retVal);
                            }
                        }
                        else
                        {
                            failure = new CmpException(Properties.Resources.ComInterfaceCastError("INotification"));
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException exc)
                    {
                        failure = new CmpException(exc.Message, exc);
                    }
                }

                // A request only stays pending when the interop call succeeded. Every other
                // outcome is completed here, and its table entry is dropped so that a later
                // UserNotified event or disconnect cannot complete it a second time.
                if ((null != failure) || notificationRejected)
                {
                    // Do this under lock as this data-structure also used in event-handler on SDK thread
                    lock (this.stateLock)
                    {
                        if (!this.pendingOperations.Remove(pendingOp.Id) && registered)
                        {
                            // Already completed by a disconnect while the call was in progress
                            return;
                        }
                    }

                    ar.SetCompleted(failure);

                    if (null != endCallback)
                    {
                        this.sdkParent.BeginExternalDispatch(() => endCallback(ar));
                    }
                }
            });

            return ar;
        }

        public void EndNotifyUser(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, NotifyUserAsyncTag);
        }

        /// <summary>
        /// Blocking form. It passes no callback and waits in EndNotifyUser, which rethrows any
        /// failure recorded on the result.
        /// </summary>
        public void NotifyUser(NotificationTypes notificationType, string notificationText)
        {
            var ar = this.BeginNotifyUser(notificationType, notificationText, null);
            this.EndNotifyUser(ar);
        }

        /// <summary>
        /// Completes a request started by BeginNotifyUser when the device reports back. The entry
        /// is removed under the lock so that only one path completes a request. An id that is no
        /// longer in the table, because the request was already failed by a disconnect or was never
        /// registered, is ignored.
        /// </summary>
        private void CmpCom_UserNotified(int rc, int notificationId)
        {
            KeyValuePair<CmpAsync, PendingNotification> entry;
            lock (this.stateLock)
            {
                if (this.pendingOperations.ContainsKey(notificationId))
                {
                    entry = this.pendingOperations[notificationId];
                    this.pendingOperations.Remove(notificationId);
                }
                else
                {
                    // An entry with a null key marks "not found", which the check below relies on.
                    entry = new KeyValuePair<CmpAsync, PendingNotification>(null, null);
                }
            }

            if (null != entry.Key)
            {
                {
                    var ar = entry.Key;
                    var notification = entry.Value;

                    Exception failure = null;
                    if (!CmpStatus.Succeeded(rc))
                    {
                        failure = new CmpCallFailedException(rc);
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "INotification.NotifyUser", rc);
                    }

                    ar.SetCompleted(failure);
                    if (null != notification.EndCallback)
                    {
                        this.sdkParent.BeginExternalDispatch(() => notification.EndCallback(ar));
                    }
                }
            }
        }

        private bool IsAnyNotificationTypeSupported(NotificationTypes type)
        {
            // Starts at false, so None returns false here. BeginNotifyUser tests for None
            // separately before calling this method.
            var isSupported = false;

            lock (this.stateLock)
            {
                if ((type & NotificationTypes.Audio) == NotificationTypes.Audio)
                {
                    isSupported = this.capAudioNotificationsSupported;
                }
                if ((!isSupported) && ((type & NotificationTypes.Light) == NotificationTypes.Light))
                {
                    isSupported = this.capLightNotificationsSupported;
                }
                if ((!isSupported) && ((type & NotificationTypes.Text) == NotificationTypes.Text))
                {
                    isSupported = this.capTextNotificationsSupported;
                }
                if ((!isSupported) && ((type & NotificationTypes.Vibrate) == NotificationTypes.Vibrate))
                {
                    isSupported = this.capVibrateNotificationsSupported;
                }
            }

            return isSupported;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Each capability is queried into a local variable, and then all are published together
        /// under the lock. This keeps readers from seeing a mix of old and new flags. If the call
        /// fails or reports notifications as disabled, every type is left false.
        /// </summary>
        private void SessionManager_LoadCapabilities(object sender, EventArgs e)
        {
            var notificationsEnabled = false;
            var isAudioNotificationSupported = false;
            var isLightNotificationSupported = false;
            var isTextNotificationSupported = false;
            var isVibrateNotificationSupported = false;

            var capInterface = this.sdkParent.SessionManager.SafeCom as Interop.ICapabilities;
            if (null != capInterface)
            {
                bool isCapable;
                var retVal = capInterface.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_NOTIFICATION, (int)NotificationCaps.CAP_NOTIFICATION_ENABLE, out isCapable);
                notificationsEnabled = CmpStatus.Succeeded(retVal) && isCapable;

                // Per-type queries are made only when notifications are enabled overall. A failed
                // per-type query counts as unsupported for that one type and does not affect the
                // others.
                if (notificationsEnabled)
                {
                    // Ignore failures otherwise - don't care if unsupported
                    retVal = capInterface.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_NOTIFICATION, (int)NotificationCaps.CAP_NOTIFICATION_AUDIO, out isCapable);
                    isAudioNotificationSupported = (CmpStatus.Succeeded(retVal)) ? isCapable : false;
                    if (!CmpStatus.Succeeded(retVal))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_NOTIFICATION_AUDIO", retVal);
                    }

                    retVal = capInterface.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_NOTIFICATION, (int)NotificationCaps.CAP_NOTIFICATION_LIGHT, out isCapable);
                    isLightNotificationSupported = (CmpStatus.Succeeded(retVal)) ? isCapable : false;
                    if (!CmpStatus.Succeeded(retVal))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_NOTIFICATION_LIGHT", retVal);
                    }

                    retVal = capInterface.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_NOTIFICATION, (int)NotificationCaps.CAP_NOTIFICATION_TEXT, out isCapable);
                    isTextNotificationSupported = (CmpStatus.Succeeded(retVal)) ? isCapable : false;
                    if (!CmpStatus.Succeeded(retVal))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_NOTIFICATION_TEXT", retVal);
                    }

                    retVal = capInterface.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_NOTIFICATION, (int)NotificationCaps.CAP_NOTIFICATION_VIBRATE, out isCapable);
                    isVibrateNotificationSupported = (CmpStatus.Succeeded(retVal)) ? isCapable : false;
                    if (!CmpStatus.Succeeded(retVal))
                    {
                        Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_NOTIFICATION_VIBRATE", retVal);
                    }
                }
                else
                {
                    Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAP_NOTIFICATION_ENABLE", retVal);
                }
            }
            else
            {
                Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
            }

            lock (this.stateLock)
            {
                this.capNotificationsEnabled = notificationsEnabled;
                this.capAudioNotificationsSupported = isAudioNotificationSupported;
                this.capLightNotificationsSupported = isLightNotificationSupported;
                this.capTextNotificationsSupported = isTextNotificationSupported;
                this.capVibrateNotificationsSupported = isVibrateNotificationSupported;
            }
        }

        /// <summary>
        /// Pending entries are copied and the table is cleared under the lock. Completion and
        /// callbacks then run outside the lock. Because the table is empty, a UserNotified event
        /// that arrives late for one of these ids finds nothing and completes nothing twice.
        /// </summary>
        private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
        {
            // Complete all pending operations due to the session disconnection
            // We may *just* miss the error code from CMP so signal equivalent to CMP_E_NOT_CONNECTED
            //   Note: we cannot rely on detecting it within SessionManager as this could really happen in-between notifications
            List<KeyValuePair<CmpAsync, PendingNotification>> pending;
            lock (this.stateLock)
            {
                pending = this.pendingOperations.Values.ToList();
                this.pendingOperations.Clear();
            }

            foreach (var entry in pending)
            {
                var ar = entry.Key;
                var pendingOp = entry.Value;

                ar.SetCompleted(new CmpException(Properties.Resources.DisconnectWaitingForAsyncCompletion("NotifyUser")));
                if (null != pendingOp.EndCallback)
                {
                    this.sdkParent.BeginExternalDispatch(() => pendingOp.EndCallback(ar));
                }
            }

            // Capabilities are cleared after the pending requests are failed. From then on
            // CanNotifyUser and IsNotificationTypeSupported report False until the next
            // LoadCapabilities event.
            lock (this.stateLock)
            {
                // Disable all notification capabilities
                this.capNotificationsEnabled = false;
                this.capAudioNotificationsSupported = false;
                this.capLightNotificationsSupported = false;
                this.capTextNotificationsSupported = false;
                this.capVibrateNotificationsSupported = false;
            }
        }

        #endregion

        #region Data types

        private class PendingNotification
        {
            public PendingNotification(int id)
            {
                this.Id = id;
            }

            public int Id { get; private set; }

            public Action<IAsyncResult> EndCallback { get; set; }
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Maps each local flag to its interop flag one by one, so local flags with no match here
        /// are dropped. The interop call takes the combined value as a short.
        /// </summary>
        private static short LocalToCmpFlags(NotificationTypes flags)
        {
            var cmpFlags = (Interop.CMP_NOTIFICATION_FLAGS)0;
            if ((flags & NotificationTypes.Audio) == NotificationTypes.Audio)
            {
                cmpFlags |= Interop.CMP_NOTIFICATION_FLAGS.CMP_NOTIFICATION_FLAG_AUDIO;
            }
            if ((flags & NotificationTypes.Light) == NotificationTypes.Light)
            {
                cmpFlags |= Interop.CMP_NOTIFICATION_FLAGS.CMP_NOTIFICATION_FLAG_LIGHT;
            }
            if ((flags & NotificationTypes.Text) == NotificationTypes.Text)
            {
                cmpFlags |= Interop.CMP_NOTIFICATION_FLAGS.CMP_NOTIFICATION_FLAG_TEXT;
            }
            if ((flags & NotificationTypes.Vibrate) == NotificationTypes.Vibrate)
            {
                cmpFlags |= Interop.CMP_NOTIFICATION_FLAGS.CMP_NOTIFICATION_FLAG_VIBRATE;
            }
            return (short)cmpFlags;
        }

        #endregion

        /// <summary>
        /// Capability ids queried under CAPID_NOTIFICATION. The numeric values are passed through
        /// to GetCapabilityBool and must match what the interop side expects.
        /// </summary>
        private enum NotificationCaps
        {
            CAP_NOTIFICATION_ENABLE = 0x00,
            CAP_NOTIFICATION_LIGHT = 0x01,
            CAP_NOTIFICATION_VIBRATE = 0x02,
            CAP_NOTIFICATION_AUDIO = 0x03,
            CAP_NOTIFICATION_TEXT = 0x04
        }
    }
}
