using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Obrotro.Cmp
{
	/// <summary>
	/// Provides methods for messaging
	/// </summary>
	public class Messaging
	{
		#region Constants

		private const string SendSmsAsyncTag = "sendsms";

		#endregion

		#region Enumerations

		private enum SmsCaps
		{
			/// <summary>
			/// The CAP_SMS_ENABLE value.
			/// </summary>
			CAP_SMS_ENABLE = 0
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Initialises this instance.
		/// </summary>
		internal void Initialise()
		{
			((Interop.ICMPEvents_Event)this.sdkParent.SessionManager.RawCom).SMSStarted += this.CmpCom_SMSStarted;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets a value indicating whether the remote device supports sending of SMS messages.
		/// </summary>
		public bool CanSendSms
		{
			get
			{
				bool supported;
				lock (this.stateLock)
				{
					supported = this.capSmsSupported;
				}
				return supported;
			}
		}

		/// <summary>
		/// Asynchronously send an SMS to a remote device.
		/// </summary>
		/// <param name="phoneNumber">phoneNumber</param>
		/// <param name="smsText">smsText</param>
		/// <param name="endCallback">The endCallback to use upon completion of the asynchronous operation.</param>
		/// <returns>An IAsyncResult object that references the asynchronous operation.</returns>
		public IAsyncResult BeginSendSms(string phoneNumber, string smsText, Action<IAsyncResult> endCallback)
		{
			if (string.IsNullOrEmpty(phoneNumber))
			{
				// Empty strings are rejected too, though they are reported as
				// ArgumentNullException.
				throw new ArgumentNullException("phoneNumber");
			}

			if (string.IsNullOrEmpty(smsText))
			{
				throw new ArgumentNullException("smsText");
			}

			// The random id is the key used to match the SMSStarted reply to this call. A
			// duplicate among pending ids would overwrite the earlier entry.
			Sms sms = new Sms(this.sdkParent.IdGenerator.Generate());
			
			CmpAsync ar = new CmpAsync(SendSmsAsyncTag);
			sms.EndCallback = endCallback;

			this.sdkParent.BeginInternalDispatch(() =>
			{
				Exception error;
				bool queued = false;
				if (!this.sdkParent.SessionManager.IsCmpAvailable)
				{
					error = new CmpException(Properties.Resources.CmpUnavailableExceptionMsg);
				}
				else if (!this.CanSendSms)
				{
					error = new NotSupportedException(Properties.Resources.SendSmsNotSupported);
				}
				else
				{
					try
					{
						var messageObject = this.sdkParent.SessionManager.SafeCom as Interop.IMessage;

						if (null != messageObject)
						{
							// Queue up operation.
							lock (this.stateLock)
							{
								// Registered before SendSMS so that a reply arriving quickly can
								// still find this entry.
								this.pendingOperations[sms.Id] =
									new KeyValuePair<CmpAsync, Sms>(ar, sms);
								queued = true;
							}

							int rc = messageObject.SendSMS(phoneNumber, sms.Id, smsText);
							if (CmpStatus.Succeeded(rc))
							{
								error = null;
							}
							else
							{
								error = new CmpCallFailedException(rc);
								Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "IMessage.SendSMS", rc);
							}
						}
						else
						{
							error = new CmpException(Properties.Resources.ComInterfaceCastError("IMessage"));
						}
					}
					catch (COMException cex)
					{
						error = new CmpException(cex.Message, cex);
					}
				}

				// Framework has failed, cleanup.
				if (null != error)
				{
					lock (this.stateLock)
					{
						if (queued && !this.pendingOperations.Remove(sms.Id))
						{
							// Already completed by a disconnect or reply while the call was in progress
							return;
						}
					}

					// Callback on any exception
					ar.SetCompleted(error);
					if (endCallback != null)
					{
						// The callback goes through external dispatch, so it may run on the UI
						// thread and not on this worker thread.
						this.sdkParent.BeginExternalDispatch(() => endCallback(ar));
					}
				}
			});

			return ar;
		}

		/// <summary>
		/// Ends an asynchronous operation to send SMS
		/// </summary>
		/// <param name="asyncResult">IAsyncResult object corresponding to the sending of an SMS</param>
		public void EndSendSms(IAsyncResult asyncResult)
		{
			CmpAsync.EndAsyncOperation(asyncResult, SendSmsAsyncTag);
		}

		/// <summary>
		/// Sends an SMS to a remote device.
		/// </summary>
		/// <param name="phoneNumber">phoneNumber</param>
		/// <param name="smsText">smsText</param>
		public void SendSms(string phoneNumber, string smsText)
		{
			// Blocks until SMSStarted, a disconnect or a failure completes the operation.
			IAsyncResult ar = this.BeginSendSms(phoneNumber, smsText, null);
			this.EndSendSms(ar);
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// When a SendSMS call has completed.
		/// </summary>
		/// <param name="rc">rc</param>
		/// <param name="MsgId">MsgId</param>
		private void CmpCom_SMSStarted(int rc, int MsgId)
		{
			KeyValuePair<CmpAsync, Sms> opPair;
			lock (this.stateLock)
			{
				// Unknown ids are ignored, for example replies to calls that already failed or
				// were cancelled by a disconnect.
				if (this.pendingOperations.ContainsKey(MsgId))
				{
					opPair = this.pendingOperations[MsgId];
					// Removed under the lock, so the operation completes only once even if a
					// disconnect runs at the same time.
					this.pendingOperations.Remove(MsgId);
				}
				else
				{
					opPair = new KeyValuePair<CmpAsync, Sms>(null, null);
				}
			}

			// A match was found.
			if (opPair.Key != null)
			{
				CmpAsync ar = opPair.Key;
				Sms sms = opPair.Value;

				Exception error = null;
				if (!CmpStatus.Succeeded(rc))
				{
					error = new CmpCallFailedException(rc);
					Diagnostics.TraceCmpComError(System.Reflection.MethodBase.GetCurrentMethod(), "IMessage.SendSMS", rc);
				}

				ar.SetCompleted(error);
				if (sms.EndCallback != null)
				{
					this.sdkParent.BeginExternalDispatch(() => sms.EndCallback(ar));
				}
			}
		}

		/// <summary>
		/// Handles capability loading event from the session manager class.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void SessionManager_LoadCapabilities(object sender, EventArgs e)
		{
			bool smsSupported = false;

			var caps = this.sdkParent.SessionManager.SafeCom as Interop.ICapabilities;
			if (caps != null)
			{
				bool result;
				var rc = caps.GetCapabilityBool(Interop.CMP_CAP_ID.CAPID_SMS, 0, out result);
				// A failed capability query counts as unsupported.
				smsSupported = CmpStatus.Succeeded(rc) ? result : false;
			}
			else
			{
				Diagnostics.TraceInternalError(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
			}

			lock (this.stateLock)
			{
				if (this.capSmsSupported != smsSupported)
				{
					this.capSmsSupported = smsSupported;
				}
			}
		}

		/// <summary>
		/// Handles clean disconnect event from the session manager class.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void SessionManager_SessionDisconnectedInternal(object sender, EventArgs e)
		{
			// Collect and clear pending operations.
			List<KeyValuePair<CmpAsync, Sms>> pendingOperationCopy;
			lock (this.stateLock)
			{
				// Copied and cleared under the lock, so completion and callbacks run outside it.
				pendingOperationCopy = this.pendingOperations.Values.ToList();
				this.pendingOperations.Clear();
			}

			// Cleanup pending operations.
			foreach (KeyValuePair<CmpAsync, Sms> opPair in pendingOperationCopy)
			{
				CmpAsync ar = opPair.Key;
				Sms sms = opPair.Value;
				// Every pending send fails with a disconnect error, so no waiter is left blocked.
				ar.SetCompleted(new CmpException(Properties.Resources.DisconnectWaitingForAsyncCompletion("SendSMS")));
				if (sms.EndCallback != null)
				{
					this.sdkParent.BeginExternalDispatch(() => sms.EndCallback(ar));
				}
			}

			// Clear capabilities.
			lock (this.stateLock)
			{
				// Capabilities are reset; they will be loaded again on the next LoadCapabilities.
				if (this.capSmsSupported)
				{
					this.capSmsSupported = false;
				}
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Internal constructor. 
		/// </summary>
		internal Messaging(CmpApi parent)
		{
			if (null == parent)
			{
				throw new ArgumentNullException("parent");
			}

			// Set handles.
			this.sdkParent = parent;

			// Register session manager events.
			this.sdkParent.SessionManager.LoadCapabilities += this.SessionManager_LoadCapabilities;
			this.sdkParent.SessionManager.SessionDisconnectedInternal += this.SessionManager_SessionDisconnectedInternal;
		}

		#endregion

		#region Private Classes

		/// <summary>
		/// messaging data
		/// </summary>
		private class Sms
		{
			public Sms(int id)
			{
				this.Id = id;
			}

			public int Id { get; private set; }

			public Action<IAsyncResult> EndCallback { get; set; }
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// SDK parent.
		/// </summary>
		private readonly CmpApi sdkParent;

		/// <summary>
		/// The state lock.
		/// </summary>
		private object stateLock = new object();

		/// <summary>
		/// The "SMS" capability is supported.
		/// </summary>
		private bool capSmsSupported;

		/// <summary>
		/// The pending async operations.
		/// </summary>
		private Dictionary<int, KeyValuePair<CmpAsync, Sms>> pendingOperations =
			new Dictionary<int, KeyValuePair<CmpAsync, Sms>>();

		#endregion
	}
}
