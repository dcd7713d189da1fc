namespace Obrotro.Cmp
{
    using System;
    using Obrotro.Cmp.Interop;
    using Obrotro.Cmp.Properties;

    /// <summary>
    /// This class represents a remote device, and provides the ability to obtain and change device specific configuration.
    /// </summary>
    public class Device
    {
        private DeviceOS deviceOs;
        private DeviceType deviceType;
        private const string GetBoolPropertyAsyncTag = "getboolproperty";
        private const string GetStringPropertyAsyncTag = "getstringproperty";
        private readonly CmpApi sdkParent;
        private readonly SessionManager sessionMgr;
        private object stateLock = new object();
        private System.Version osVersion;

        internal Device(CmpApi parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            sdkParent = parent;
            sessionMgr = sdkParent.SessionManager;
            // Handlers are attached for the lifetime of the session manager and are never detached
            // here.
            sessionMgr.LoadCapabilities += new EventHandler(this.OnLoadCapabilities);
            sessionMgr.SessionDisconnectedInternal += new EventHandler(this.OnSessionDisconnectedInternal);
        }

        /// <summary>
        /// The operating system of the remote device.
        /// </summary>
        /// <remarks>
        /// If the client does not support this queruy, or if there is no active session, this property will return DeviceOS.Unknown.
        /// Queries to this property execute quickly and do not generate any network traffic.
        /// Client support for this query can be checked using Session.SupportsQuery.
        /// </remarks>
        public DeviceOS DeviceOs
        {
            get
            {
                DeviceOS deviceOs;
                lock (this.stateLock)
                {
                    deviceOs = this.deviceOs;
                }
                return deviceOs;
            }
        }

        /// <summary>
        /// The device type of the remote device.
        /// </summary>
        /// <remarks>
        /// If the client does not support this queruy, or if there is no active session, this property will return DeviceType.Unknown.
        /// Queries to this property execute quickly and do not generate any network traffic.
        /// Client support for this query can be checked using Session.SupportsQuery.
        /// </remarks>
        public DeviceType DeviceType
        {
            get
            {
                DeviceType deviceType;
                lock (this.stateLock)
                {
                    deviceType = this.deviceType;
                }
                return deviceType;
            }
        }

        /// <summary>
        /// The operating system version of the remote device.
        /// </summary>
        /// <remarks>
        /// If the client does not support this queruy, or if there is no active session, this property will return null.
        /// Queries to this property execute quickly and do not generate any network traffic.
        /// Client support for this query can be checked using Session.SupportsQuery.
        /// </remarks>
        public Version OsVersion
        {
            get
            {
                Version osVersion;
                lock (this.stateLock)
                {
                    osVersion = this.osVersion;
                }
                return osVersion;
            }
        }

        /// <summary>
        /// Begins an asynchronous request to get a device's boolean property.
        /// </summary>
        /// <param name="property">The property to get.</param>
        /// <param name="endCallback">This function is called once the asynchronous request has finished.</param>
        /// <returns>The asynchronous result object to be used to complete the asynchronous call.</returns>
        public IAsyncResult BeginGetBooleanProperty(DeviceBoolProperty property, Action<IAsyncResult> endCallback)
        {
            // The tag must match the one passed to EndAsyncOperation so a result from a string
            // request cannot be ended as a bool request.
            CmpAsync ar = new CmpAsync("getboolproperty");
            sdkParent.BeginInternalDispatch(delegate
            {
                Exception exception;
                bool flag = this.DoGetBooleanProperty(property, out exception);
                // The result is marked complete before the callback is queued, so a callback that
                // calls EndGetBooleanProperty finds it finished.
                ar.SetCompleted(exception, flag);
                if (endCallback != null)
                {
                    // The user callback runs on the external dispatcher, not on the internal
                    // worker that did the COM call.
                    sdkParent.BeginExternalDispatch(delegate
                    {
                        endCallback(ar);
                    });
                }
            });
            return ar;
        }

        /// <summary>
        /// Completes an asynchronous GetBooleanProperty request.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result object that was returned from a previous call to BeginGetBooleanProperty.</param>
        /// <returns>The boolean value of the device property.</returns>
        /// <exception cref="CmpException">Thrown if CMP api is in an invalid state.</exception>
        /// <exception cref="CmpCallFailedException">Thrown if underlying call to ICMPDevice failed.</exception>
        /// <exception cref="NotSupportedException">Thrown if the CMP version does not support the property.</exception>
        /// <exception cref="ArgumentNullException">Thrown if there is no WorkerThread available to perform the action.</exception>
        /// <exception cref="InvalidOperationException">Thrown if this call is made on the callback thread.</exception>
        public bool EndGetBooleanProperty(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, "getboolproperty");
            // A failed or non-bool result reads as false; errors are assumed to be raised by
            // EndAsyncOperation before this line.
            return ((asyncResult.AsyncState is bool) && ((bool) asyncResult.AsyncState));
        }

        /// <summary>
        /// Gets a boolean device property.
        /// </summary>
        /// <param name="property">The property to get.</param>
        /// <returns>The boolean value of the device property.</returns>
        /// <exception cref="CmpException">Thrown if CMP api is in an invalid state.</exception>
        /// <exception cref="CmpCallFailedException">Thrown if underlying call to ICMPDevice failed.</exception>
        /// <exception cref="NotSupportedException">Thrown if the CMP version does not support the property.</exception>
        /// <exception cref="ArgumentNullException">Thrown if there is no WorkerThread available to perform the action.</exception>
        /// <exception cref="InvalidOperationException">Thrown if this call is made on the callback thread.</exception>
        public bool GetBooleanProperty(DeviceBoolProperty property)
        {
            bool isEnabled = false;
            Exception error = null;
            // The work runs on the internal dispatcher and the error is rethrown here on the
            // caller's thread.
            sdkParent.InternalDispatch(delegate
            {
                isEnabled = this.DoGetBooleanProperty(property, out error);
            });
            if (error != null)
            {
                throw error;
            }
            return isEnabled;
        }

        private bool DoGetBooleanProperty(DeviceBoolProperty property, out Exception error)
        {
            bool isEnabled = false;
            error = null;
            // This check runs on the worker thread, so availability is judged when the call
            // actually executes, not when it was requested.
            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    ICMPDevice device = sessionMgr.SafeCom as ICMPDevice;
                    if (device == null)
                    {
                        error = new CmpException(Resources.ComInterfaceCastError("ICMPDevice"));
                    }
                    else
                    {
                        // The property maps by numeric value; LocalToCmpProperty throws
                        // ArgumentOutOfRangeException if the value has no COM counterpart.
                        int result = device.GetDevicePropertyBool(LocalToCmpProperty(property), out isEnabled);
                        if (!CmpStatus.Succeeded(result))
                        {
                            Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "ICMPDevice.GetDevicePropertyBool: " + property, result);
                            error = new CmpCallFailedException(result);
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "Missing CMP.NET to CMPCOM mapping for: {0}", new object[] { property });
                }
                catch (System.Runtime.InteropServices.COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
            return isEnabled;
        }

        /// <summary>
        /// Begins an asynchronous request to get a device's string property.
        /// </summary>
        /// <param name="property">The property to get.</param>
        /// <param name="endCallback">This function is called once the asynchronous request has finished.</param>
        /// <returns>The asynchronous result object to be used to complete the asynchronous call.</returns>
        public IAsyncResult BeginGetStringProperty(DeviceStringProperty property, Action<IAsyncResult> endCallback)
        {
            CmpAsync ar = new CmpAsync("getstringproperty");
            sdkParent.BeginInternalDispatch(delegate
            {
                Exception exception;
                string str = this.DoGetStringProperty(property, out exception);
                ar.SetCompleted(exception, str);
                if (endCallback != null)
                {
                    sdkParent.BeginExternalDispatch(delegate
                    {
                        endCallback(ar);
                    });
                }
            });
            return ar;
        }

        /// <summary>
        /// Completes an asynchronous GetStringProperty request.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result object that was returned from a previous call to BeginGetStringProperty.</param>
        /// <returns>The string value of the device property.</returns>
        /// <exception cref="CmpException">Thrown if CMP api is in an invalid state.</exception>
        /// <exception cref="CmpCallFailedException">Thrown if underlying call to ICMPDevice failed.</exception>
        /// <exception cref="NotSupportedException">Thrown if the CMP version does not support the property.</exception>
        /// <exception cref="ArgumentNullException">Thrown if there is no WorkerThread available to perform the action.</exception>
        /// <exception cref="InvalidOperationException">Thrown if this call is made on the callback thread.</exception>
        public string EndGetStringProperty(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, "getstringproperty");
            if (asyncResult.AsyncState is string)
            {
                return (string) asyncResult.AsyncState;
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets a string device property.
        /// </summary>
        /// <param name="property">The property to get.</param>
        /// <returns>The string value of the device property.</returns>
        /// <exception cref="CmpException">Thrown if CMP api is in an invalid state.</exception>
        /// <exception cref="CmpCallFailedException">Thrown if underlying call to ICMPDevice failed.</exception>
        /// <exception cref="NotSupportedException">Thrown if the CMP version does not support the property.</exception>
        /// <exception cref="ArgumentNullException">Thrown if there is no WorkerThread available to perform the action.</exception>
        /// <exception cref="InvalidOperationException">Thrown if this call is made on the callback thread.</exception>
        public string GetStringProperty(DeviceStringProperty property)
        {
            string strValue = string.Empty;
            Exception error = null;
            sdkParent.InternalDispatch(delegate
            {
                strValue = this.DoGetStringProperty(property, out error);
            });
            if (error != null)
            {
                throw error;
            }
            return strValue;
        }

        private string DoGetStringProperty(DeviceStringProperty property, out Exception error)
        {
            // Starts as null, so any failure path returns null; only EndGetStringProperty turns a
            // non-string result into an empty string.
            string strValue = null;
            error = null;
            if (!sessionMgr.IsCmpAvailable)
            {
                error = new CmpException(Resources.CmpUnavailableExceptionMsg);
            }
            else
            {
                try
                {
                    ICMPDevice device = sessionMgr.SafeCom as ICMPDevice;
                    if (device == null)
                    {
                        error = new CmpException(Resources.ComInterfaceCastError("ICMPDevice"));
                    }
                    else
                    {
                        int result = device.GetDevicePropertyString(LocalToCmpProperty(property), out strValue);
                        if (!CmpStatus.Succeeded(result))
                        {
                            Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "ICMPDevice.GetDevicePropertyString: " + property, result);
                            error = new CmpCallFailedException(result);
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "Missing CMP.NET to CMPCOM mapping for: {0}", new object[] { property });
                }
                catch (System.Runtime.InteropServices.COMException exception)
                {
                    error = new CmpException(exception.Message, exception);
                }
            }
            return strValue;
        }

        private void OnLoadCapabilities(object sender, EventArgs e)
        {
            // If the session object does not expose ICapabilities, nothing is traced and the
            // previous OS, version and type are left as they were.
            ICapabilities safeCom = sessionMgr.SafeCom as ICapabilities;
            if (safeCom != null)
            {
                bool enabled = false;
                ushort val = 0;
                ushort osVerHigh = 0;
                ushort osVerLow = 0;
                ushort osVerMinor = 0;
                ushort osVerBuild = 0;
                ushort type = 0;
                int returnValue = safeCom.GetCapabilityBool(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_ENABLE, out enabled);
                // If the enable query fails, the out value is not trusted, so the flag is forced
                // to false and the OS, version and type queries below are skipped.
                enabled = CmpStatus.Succeeded(returnValue) ? enabled : false;
                if (!CmpStatus.Succeeded(returnValue))
                {
                    Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityBool: CAP_DEVICE_ENABLE", returnValue);
                }
                if (enabled)
                {
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_OS, out val);
                    // A failed individual query is only traced; its out value is still used below,
                    // and the remaining queries still run.
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_OS", returnValue);
                    }
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_OS_VER_HIGH, out osVerHigh);
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_OS_VER_HIGH", returnValue);
                    }
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_OS_VER_LOW, out osVerLow);
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_OS_VER_LOW", returnValue);
                    }
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_OS_VER_MINOR, out osVerMinor);
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_OS_VER_MINOR", returnValue);
                    }
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_OS_VER_BUILD, out osVerBuild);
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_OS_VER_BUILD", returnValue);
                    }
                    returnValue = safeCom.GetCapabilityUInt16(CMP_CAP_ID.CAPID_DEVICE_INFO, (short)DeviceCaps.CAP_DEVICE_TYPE, out type);
                    if (!CmpStatus.Succeeded(returnValue))
                    {
                        Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "GetCapabilityUInt16: CAP_DEVICE_TYPE", returnValue);
                    }
                }
                else
                {
                    // This path is reached when the device capability is disabled or its query
                    // failed, not only when the interface cast fails.
                    Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface", new object[0]);
                }
                // All three fields are published under one lock so a reader never sees an OS from
                // one load paired with a version or type from another.
                lock (this.stateLock)
                {
                    // With enabled false, val is 0 and the OS maps through the same check as any
                    // other raw value.
                    DeviceOS nos = this.CmpToLocalOsType(val);
                    if (this.deviceOs != nos)
                    {
                        this.deviceOs = nos;
                    }
                    // A null version marks the capability block as unavailable; when the enable
                    // flag is false, no version is built even though val and type default to 0.
                    Version version = null;
                    if (enabled)
                    {
                        // The COM reports four parts but Version takes (major, minor, build,
                        // revision), so HIGH becomes Major, LOW becomes Minor, BUILD becomes Build
                        // and MINOR becomes Revision. For example HIGH=10, LOW=3, MINOR=7,
                        // BUILD=1200 gives 10.3.1200.7.
                        version = new Version(osVerHigh, osVerLow, osVerBuild, osVerMinor);
                    }
                    if (this.osVersion != version)
                    {
                        this.osVersion = version;
                    }
                    DeviceType newType = this.CmpToLocalDeviceType(type);
                    if (this.deviceType != newType)
                    {
                        this.deviceType = newType;
                    }
                }
            }
        }

        private void OnSessionDisconnectedInternal(object sender, EventArgs e)
        {
            lock (this.stateLock)
            {
                // Clearing on disconnect is what lets the properties report Unknown and null once
                // the session has dropped.
                if (this.deviceOs != DeviceOS.Unknown)
                {
                    this.deviceOs = DeviceOS.Unknown;
                }
                if (this.osVersion != null)
                {
                    this.osVersion = null;
                }
                if (this.deviceType != DeviceType.Unknown)
                {
                    this.deviceType = DeviceType.Unknown;
                }
            }
        }

        private DeviceType CmpToLocalDeviceType(ushort type)
        {
            // The raw ushort is cast only when the local enum defines it; otherwise it is traced
            // and reported as Unknown.
            if (Enum.IsDefined(typeof(DeviceType), (int) type))
            {
                return (DeviceType) type;
            }
            Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMP.NET equivalent.", new object[] { type });
            return DeviceType.Unknown;
        }

        private DeviceOS CmpToLocalOsType(ushort type)
        {
            if (Enum.IsDefined(typeof(DeviceOS), (int) type))
            {
                return (DeviceOS) type;
            }
            Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMP.NET equivalent.", new object[] { type });
            return DeviceOS.Unknown;
        }

        private CMP_DEV_BOOL_PROP_ID LocalToCmpProperty(DeviceBoolProperty property)
        {
            // The local and COM enums are assumed to share numeric values, so the cast is valid
            // only for defined values.
            if (Enum.IsDefined(typeof(CMP_DEV_BOOL_PROP_ID), (int) property))
            {
                return (CMP_DEV_BOOL_PROP_ID) property;
            }
            Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", new object[] { property });
            throw new ArgumentOutOfRangeException("property");
        }

        private CMP_DEV_STRING_PROP_ID LocalToCmpProperty(DeviceStringProperty property)
        {
            if (Enum.IsDefined(typeof(CMP_DEV_STRING_PROP_ID), (int) property))
            {
                return (CMP_DEV_STRING_PROP_ID) property;
            }
            Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", new object[] { property });
            throw new ArgumentOutOfRangeException("property");
        }

        /// <summary>
        /// The order sets each capability's numeric ID, which is passed to the COM calls through
        /// Convert.ToUInt32, so members must not be reordered.
        /// </summary>
        private enum DeviceCaps
        {
            CAP_DEVICE_ENABLE,
            CAP_DEVICE_OS,
            CAP_DEVICE_OS_VER_HIGH,
            CAP_DEVICE_OS_VER_LOW,
            CAP_DEVICE_OS_VER_MINOR,
            CAP_DEVICE_OS_VER_BUILD,
            CAP_DEVICE_TYPE
        }
    }
}
