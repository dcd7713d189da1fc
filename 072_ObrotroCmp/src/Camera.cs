using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using Obrotro.Cmp.Interop;
using Obrotro.Cmp.Properties;

namespace Obrotro.Cmp
{
	/// <summary>
	/// Takes pictures.
	/// </summary>
	/// <seealso cref="CmpApi.Camera"/>
	public class Camera : IDisposable
	{
		const string TakePictureAsyncTag = "takepic";
		const string TakePicture2AsyncTag = "capturepicture";
		const string RemovePictureAsyncTag = "removepic";

		readonly CmpApi sdkParent;

		bool capTakePicture;
		bool capJpegSupportedV1;
		bool capPngSupportedV1;

		bool capTakePictureV2;
		bool capSetQualityV2;
		bool capSetResolutionV2;
		bool capSetDefaultCameraV2;
		bool capCreateThumbnailV2;
		bool capCreateCustomThumbnailV2;
		bool capEncodingJpegV2;
		bool capEncodingPngV2;

		Timer timeoutTimer;
		object stateLock = new object();
		Dictionary<long, KeyValuePair<CmpAsync, Picture>> pendingOperations = new Dictionary<long, KeyValuePair<CmpAsync, Picture>>();
		List<KeyValuePair<CmpAsync, Picture>> operationsByTimeout = new List<KeyValuePair<CmpAsync, Picture>>();

		/// <summary>
		/// Subscribes to capability load and disconnect here in the constructor. COM event hookup
		/// is left to Initialise. The timer is one-shot and is re-armed by ResetTimer.
		/// </summary>
		internal Camera(CmpApi parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			sdkParent = parent;

			sdkParent.SessionManager.LoadCapabilities += OnLoadCapabilities;
			sdkParent.SessionManager.SessionDisconnectedInternal += OnSessionDisconnectedInternal;

			timeoutTimer = new Timer();
			timeoutTimer.AutoReset = false;
			timeoutTimer.Elapsed += TimeoutTimer_Elapsed;
		}

		/// <summary>
		/// The finalizer path passes false, so the timer is never touched during finalization.
		/// </summary>
		~Camera()
		{
			OnDispose(false);
		}

		// The Camera instance gets created very early as part of the CmpApi instantiation. This ensures that we catch
		// any events from the underlying ICamera COM interface.
		internal void Initialise()
		{
			((ICMPEvents_Event)(object)sdkParent.SessionManager.RawCom).PictureTaken += CmpCom_PictureTaken;
			((ICMPEvents_Event)(object)sdkParent.SessionManager.RawCom).CameraPictureRemoved += Camera_CameraPictureRemoved;

			((ICMPEvents_Event)(object)sdkParent.SessionManager.RawCom).PictureCaptured += Camera_PictureCaptured;
			((ICMPEvents_Event)(object)sdkParent.SessionManager.RawCom).CaptureMediaRemoved += Camera_CaptureMediaRemoved;
		}

		/// <summary>
		/// Gets a value indicating whether or not the current session can take pictures.
		/// </summary>
		public bool CanTakePictures
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capTakePicture;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a value indicating whether or not the current session supports specifying custom thumbnail dimensions.
		/// </summary>
		public bool CanControlThumbnailSize
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capCreateCustomThumbnailV2;
				}

				return result;
			}
		}

		/// <summary>Gets a value indicating whether or not the current session supports setting thumbnail images. If true,  <see cref="PictureOptions.CreateThumbnail">PictureOptions.CreateThumbnail</see> is supported.</summary>
		/// <seealso cref="TakePicture2"/>
		/// <seealso cref="BeginTakePicture2"/>
		/// <seealso cref="PictureOptions.CreateThumbnail"/>
		public bool CanCreateThumbnail
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capCreateThumbnailV2;
				}

				return result;
			}
		}

		/// <summary>Gets a value indicating whether or not the current session supports specifying the default camera when either the <see cref="PictureOptions.Camera">PictureOptions.Camera</see> is <see cref="Obrotro.Cmp.CameraSelection.Default">Obrotro.Cmp.CameraSelection.Default</see>.</summary>
		/// <seealso cref="TakePicture2"/>
		/// <seealso cref="BeginTakePicture2"/>
		public bool CanSetDefaultCamera
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capSetDefaultCameraV2;
				}

				return result;
			}
		}

		/// <summary>Gets a value indicating whether or not the current session supports setting picture quality.</summary>
		/// <seealso cref="TakePicture2"/>
		/// <seealso cref="BeginTakePicture2"/>
		public bool CanSetQuality
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capSetQualityV2;
				}

				return result;
			}
		}

		/// <summary>Gets a value indicating whether or not the current session supports resizing pictures.</summary>
		/// <seealso cref="TakePicture2"/>
		/// <seealso cref="BeginTakePicture2"/>
		public bool CanSetResolution
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capSetResolutionV2;
				}

				return result;
			}
		}

		/// <summary>
		/// <para>Gets a value indicating whether or not the current session can support the V2 CMP API capture.</para>
		/// <para>If true, you should ONLY use <see cref="TakePicture2"/> the extended capture API for CMP sessions. If false, you should NEVER use <see cref="TakePicture2"/> since it will ALWAYS fail.</para>
		/// </summary>
		/// <seealso cref="TakePicture2"/>
		/// <seealso cref="BeginTakePicture2"/>
		public bool CanTakePicturesV2
		{
			get
			{
				bool result;
				lock (stateLock)
				{
					result = capTakePictureV2;
				}

				return result;
			}
		}

		/// <summary>
		/// Determines whether the specified file format is supported for taking pictures.
		/// </summary>
		/// <param name="format">The file format.</param>
		/// <returns>
		/// 	<c>true</c> if the specified format is supported; otherwise, <c>false</c>.
		/// </returns>
		public bool IsFormatSupported(PictureImageFormat format)
		{
			// A format counts as supported if either the V1 or the V2 capability reports it.
			// Values other than Jpeg and Png are always false.
			bool result;
			lock (stateLock)
			{
				if (format == PictureImageFormat.Jpeg)
				{
					result = capJpegSupportedV1 || capEncodingJpegV2;
				}
				else if (format == PictureImageFormat.Png)
				{
					result = capPngSupportedV1 || capEncodingPngV2;
				}
				else
				{
					result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Begins an asynchronous request to take a picture.
		/// </summary>
		/// <param name="format">The format of the picture to take.</param>
		/// <param name="timeout">The time to wait for the picture to be taken before reporting a timeout.</param>
		/// <param name="endCallback">An optional asynchronous callback, to be called when the operation is complete.</param>
		/// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous operation.</returns>
		[Obsolete("PROTOTYPE use BeginTakePicture2 instead.")]
		public IAsyncResult BeginTakePicture(PictureImageFormat format, TimeSpan timeout, Action<IAsyncResult> endCallback)
		{
			// Timeout must lie in the range greater than 0 and at most 5 minutes; anything else
			// throws before any work is queued.
			if (timeout <= TimeSpan.FromSeconds(0) || timeout > TimeSpan.FromMinutes(5)) // 5 minutes is open arbitrary limit
			{
				throw new ArgumentOutOfRangeException("timeout");
			}

			Picture picture = new Picture(sdkParent.IdGenerator.Generate()) { EndCallback = endCallback, PendingOperationName = "TakePicture" };
			CmpAsync ar = new CmpAsync(TakePictureAsyncTag, picture);

			// The COM call runs on the internal dispatcher, so this method returns the async
			// result without waiting. The synchronous TakePicture blocks in EndTakePicture
			// instead.
			sdkParent.BeginInternalDispatch(delegate
			{
				Exception exception;

				if (!sdkParent.SessionManager.IsCmpAvailable)
				{
					exception = new CmpException(Resources.CmpUnavailableExceptionMsg);
				}
				else if (!CanTakePictures)
				{
					exception = new NotSupportedException(Resources.CameraNotSupported);
				}
				else
				{
					try
					{
						ICamera camera = sdkParent.SessionManager.SafeCom as ICamera;
						if (camera != null)
						{
							lock (stateLock)
							{
								// This needs to be registered before the call returns, as **events can fire immediately**.
								KeyValuePair<CmpAsync, Picture> kvp = new KeyValuePair<CmpAsync, Picture>(ar, picture);
								// Registered before TakePicture because the PictureTaken event can
								// arrive before the call returns, and it is matched by this id.
								pendingOperations[picture.PictureIdLong] = kvp;
							}
							int rc = camera.TakePicture(LocalToCmpImageFormat(format), picture.PictureId);
							if (CmpStatus.Succeeded(rc))
							{
								exception = null;
								picture.SetDueTime(timeout);

								// This requires an update to the ordered timeout collection
								lock (stateLock)
								{
									// stopping the timer - this might be superfluous
									timeoutTimer.Stop();

									// Sanity check: we might have a synchronous Pic event.
									if (pendingOperations.ContainsKey(picture.PictureIdLong))
									{
										// Finds the first entry due no earlier than this one and
										// inserts before it, keeping the list sorted ascending.
										// Ties go ahead of existing equal entries. If nothing is
										// later, -1 appends to the end.
										int index = operationsByTimeout.FindIndex(arg => picture.DueTime <= arg.Value.DueTime);
										KeyValuePair<CmpAsync, Picture> kvp = new KeyValuePair<CmpAsync, Picture>(ar, picture);
										if (0 <= index)
										{
											operationsByTimeout.Insert(index, kvp);
										}
										else
										{
											operationsByTimeout.Add(kvp);
										}
									}
								}

								// Force reset in case it is the first one
								ResetTimer();
							}
							else
							{
								exception = new CmpCallFailedException(rc);
								Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICamera.TakePicture", rc);
							}
						}
						else
						{
							exception = new CmpException(Resources.ComInterfaceCastError("ICamera"));
						}
					}
					catch (ArgumentOutOfRangeException)
					{
						// LocalToCmpImageFormat throws ArgumentOutOfRangeException for a format
						// with no COM equivalent, and that is reported here as an internal mapping
						// error.
						exception = new CmpException(Resources.InternalImageFormatEnumMapping);
					}
					catch (COMException comEx)
					{
						exception = new CmpException(comEx.Message, comEx);
					}
				}

				// Any failure to issue the call removes the registration and completes the
				// operation immediately. The callback is raised through the external dispatcher,
				// never on the internal dispatch thread.
				if (exception != null)
				{
					// Now we know a bunch of stuff went wrong with getting the call OFF, we can remove the event from the
					// tracking system since the call should have completed at this stage (there are race condition problems
					// with this in a different location in the code, hence it is moved.)
					lock (stateLock)
					{
						pendingOperations.Remove(picture.PictureIdLong);
					}

					// exception not null - call failed to be issued
					ar.SetCompleted(exception);

					if (endCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							endCallback(ar);
						});
					}
				}
			});

			return ar;
		}

		/// <summary>
		/// Ends an asynchronous request to take a picture.
		/// </summary>
		/// <param name="asyncResult">An <see cref="IAsyncResult"/> object that was obtained from a previous call to TakePicture.</param>
		/// <returns>A <see cref="Picture"/> object representing the new picture.</returns>
		/// <seealso cref="BeginTakePicture"/>
		[Obsolete("PROTOTYPE use BeginTakePicture2 instead.")]
		public Picture EndTakePicture(IAsyncResult asyncResult)
		{
			CmpAsync.EndAsyncOperation(asyncResult, TakePictureAsyncTag);
			if (asyncResult.AsyncState is Picture)
			{
				return asyncResult.AsyncState as Picture;
			}
			else
			{
				throw new CmpException(Resources.InternalErrorAsyncNoState);
			}
		}

		/// <summary>
		/// Begins an asynchronous request to take a picture.
		/// </summary>
		/// <param name="pictureOptions">The options to use for taking the picture..</param>
		/// <param name="timeout">The time to wait for the picture to be taken before reporting a timeout.</param>
		/// <param name="endCallback">An optional asynchronous callback, to be called when the operation is complete.</param>
		/// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous operation.</returns>
		/// <seealso cref="TakePicture2"/>
		public IAsyncResult BeginTakePicture2(PictureOptions pictureOptions, TimeSpan timeout, Action<IAsyncResult> endCallback)
		{
			// Same 0 to 5 minute timeout range as BeginTakePicture.
			if (timeout <= TimeSpan.FromSeconds(0) || timeout > TimeSpan.FromMinutes(5)) // 5 minutes is open arbitrary limit
			{
				throw new ArgumentOutOfRangeException("timeout");
			}

			Picture picture = new Picture { EndCallback = endCallback, PendingOperationName = "TakePicture2" };
			CmpAsync ar = new CmpAsync(TakePicture2AsyncTag, picture);

			sdkParent.BeginInternalDispatch(delegate
			{
				Exception exception;

				if (!sdkParent.SessionManager.IsCmpAvailable)
				{
					exception = new CmpException(Resources.CmpUnavailableExceptionMsg);
				}
				else if (!CanTakePicturesV2)
				{
					exception = new NotSupportedException(Resources.CapturePictureNotSupported);
				}
				else
				{
					try
					{
						ICMPCapture camera = sdkParent.SessionManager.SafeCom as ICMPCapture;
						if (camera != null)
						{
							// This needs to be registered before the call returns, as **events can fire immediately**.
							KeyValuePair<CmpAsync, Picture> kvp = new KeyValuePair<CmpAsync, Picture>(ar, picture);

							int rc;
							// The capture id only exists after CapturePicture returns, so the call
							// and the registration share the lock. A completion event on another
							// thread blocks on stateLock until the id is registered. The entry is
							// registered even on a failing rc, and the failure path below removes
							// it again.
							lock (stateLock)
							{
								CMP_CAPTURE_PICTURE_OPTIONS options = pictureOptions.ToComType();

								long captureId;
								rc = camera.CapturePicture(ref options, out captureId);
								// Setting PictureIdLong is what makes this a V2 picture keyed by
								// the COM capture id, rather than by an id from IdGenerator as in
								// V1.
								picture.PictureIdLong = captureId;

								pendingOperations[picture.PictureIdLong] = kvp;
							}
							if (CmpStatus.Succeeded(rc))
							{
								exception = null;
								picture.SetDueTime(timeout);

								// This requires an update to the ordered timeout collection
								lock (stateLock)
								{
									// stopping the timer - this might be superfluous
									timeoutTimer.Stop();

									// Sanity check: we might have a synchronous Pic event.
									if (pendingOperations.ContainsKey(picture.PictureIdLong))
									{
										int index = operationsByTimeout.FindIndex(arg => picture.DueTime <= arg.Value.DueTime);
										if (0 <= index)
										{
											operationsByTimeout.Insert(index, kvp);
										}
										else
										{
											operationsByTimeout.Add(kvp);
										}
									}
								}

								// Force reset in case it is the first one
								ResetTimer();
							}
							else
							{
								exception = new CmpCallFailedException(rc);
								Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.CapturePicture", rc);
							}
						}
						else
						{
							exception = new CmpException(Resources.ComInterfaceCastError("ICMPCapture"));
						}
					}
					catch (COMException comEx)
					{
						exception = new CmpException(comEx.Message, comEx);
					}
				}

				if (exception != null)
				{
					// Now we know a bunch of stuff went wrong with getting the call OFF, we can remove the event from the
					// tracking system since the call should have completed at this stage (there are race condition problems
					// with this in a different location in the code, hence it is moved.)
					lock (stateLock)
					{
						pendingOperations.Remove(picture.PictureIdLong);
					}

					// exception not null - call failed to be issued
					ar.SetCompleted(exception);

					if (endCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							endCallback(ar);
						});
					}
				}
			});

			return ar;
		}

		/// <summary>
		/// Ends an asynchronous request to take a picture.
		/// </summary>
		/// <param name="asyncResult">An <see cref="IAsyncResult"/> object that was obtained from a previous call to TakePicture.</param>
		/// <returns>A <see cref="Picture"/> object representing the new picture.</returns>
		/// <seealso cref="BeginTakePicture2"/>
		public Picture EndTakePicture2(IAsyncResult asyncResult)
		{
			CmpAsync.EndAsyncOperation(asyncResult, TakePicture2AsyncTag);
			if (asyncResult.AsyncState is Picture)
			{
				return asyncResult.AsyncState as Picture;
			}
			else
			{
				throw new CmpException(Resources.InternalErrorAsyncNoState);
			}
		}

		/// <summary>
		/// Takes a picture synchronously.
		/// </summary>
		/// <param name="format">The format of the picture to take.</param>
		/// <param name="timeout">The time to wait for the picture to be taken before reporting a timeout.</param>
		/// <returns>A <see cref="Picture"/> object representing the new picture.</returns>
		[Obsolete("PROTOTYPE use TakePicture2 instead.")]
		public Picture TakePicture(PictureImageFormat format, TimeSpan timeout)
		{
			IAsyncResult asyncResult = BeginTakePicture(format, timeout, null);
			return EndTakePicture(asyncResult);
		}

		/// <summary>
		/// Takes a picture synchronously.
		/// </summary>
		/// <param name="pictureOptions">The options to use for taking the picture.</param>
		/// <param name="timeout">The time to wait for the picture to be taken before reporting a timeout.</param>
		/// <returns>A <see cref="Picture"/> object representing the new picture.</returns>
		/// <seealso cref="BeginTakePicture2"/>
		public Picture TakePicture2(PictureOptions pictureOptions, TimeSpan timeout)
		{
			IAsyncResult asyncResult = BeginTakePicture2(pictureOptions, timeout, null);
			return EndTakePicture2(asyncResult);
		}

		/// <summary>
		/// Begins an asynchronous request to remove a picture from the user's device.
		/// </summary>
		/// <param name="picture">The picture to remove.</param>
		/// <param name="endCallback">An optional asynchronous callback, to be called when the operation is complete.</param>
		/// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous operation.</returns>
		public IAsyncResult BeginRemovePicture(Picture picture, Action<IAsyncResult> endCallback)
		{
			// A picture whose take request is still pending cannot be removed, because its id is
			// in use as the pending key. The check is made on the caller's thread so it throws
			// synchronously.
			if (picture == null)
			{
				throw new ArgumentNullException("picture");
			}

			lock (stateLock)
			{
				if (pendingOperations.ContainsKey(picture.PictureIdLong))
				{
					throw new InvalidOperationException(Resources.CannotRemovePendingTakePicture(picture.PictureIdLong));
				}
			}

			// V2 pictures are removed by capture id through ICMPCapture, and V1 pictures by int id
			// through ICamera. Mixing the two would address the wrong id space.
			if (picture.IsV2Picture)
			{
				return BeginRemovePictureV2(picture, endCallback);
			}
			else
			{
				return BeginRemovePictureV1(picture, endCallback);
			}
		}

		private IAsyncResult BeginRemovePictureV1(Picture picture, Action<IAsyncResult> endCallback)
		{
			CmpAsync ar = new CmpAsync(RemovePictureAsyncTag, picture);
			picture.EndCallback = endCallback;
			picture.PendingOperationName = "RemovePicture";

			sdkParent.BeginInternalDispatch(delegate
			{
				Exception exception;
				bool raiseCallback = false;
				// A picture already deleted completes successfully without a COM call, so removing
				// it twice is harmless.
				if (picture.IsDeleted)
				{
					exception = null;
					raiseCallback = true;
				}
				else if (!sdkParent.SessionManager.IsCmpAvailable)
				{
					exception = new CmpException(Resources.CmpUnavailableExceptionMsg);
				}
				else if (!CanTakePictures)
				{
					exception = new NotSupportedException(Resources.CameraNotSupported);
				}
				else
				{
					try
					{
						ICamera camera = sdkParent.SessionManager.SafeCom as ICamera;
						if (camera != null)
						{
							lock (stateLock)
							{
								// Registered before RemovePicture because the removal event can
								// fire before the call returns. Registration replaces any entry
								// that already has the same id.
								pendingOperations[picture.PictureIdLong] = new KeyValuePair<CmpAsync, Picture>(ar, picture);
							}
							int rc = camera.RemovePicture(picture.PictureId);
							if (CmpStatus.Succeeded(rc))
							{
								exception = null;
							}
							else
							{
								exception = new CmpCallFailedException(rc);
								Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICamera.RemovePicture", rc);
							}
						}
						else
						{
							exception = new CmpException(Resources.ComInterfaceCastError("ICamera"));
						}
					}
					catch (COMException comEx)
					{
						exception = new CmpException(comEx.Message, comEx);
					}
				}

				// On success only, completion waits for the removal event. Here it completes at
				// once, either for the already-deleted case or because the call failed.
				if (raiseCallback || (exception != null))
				{
					// exception not null - call failed to be issued or picture was already removed
					if (exception != null)
					{
						lock (stateLock)
						{
							pendingOperations.Remove(picture.PictureIdLong);
						}
					}
					ar.SetCompleted(exception);

					if (endCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							endCallback(ar);
						});
					}
				}
			});

			return ar;
		}

		private IAsyncResult BeginRemovePictureV2(Picture picture, Action<IAsyncResult> endCallback)
		{
			CmpAsync ar = new CmpAsync(RemovePictureAsyncTag, picture);
			picture.EndCallback = endCallback;
			picture.PendingOperationName = "RemovePicture";

			sdkParent.BeginInternalDispatch(delegate
			{
				Exception exception;
				bool raiseCallback = false;
				if (picture.IsDeleted)
				{
					exception = null;
					raiseCallback = true;
				}
				else if (!sdkParent.SessionManager.IsCmpAvailable)
				{
					exception = new CmpException(Resources.CmpUnavailableExceptionMsg);
				}
				else if (!CanTakePicturesV2)
				{
					exception = new NotSupportedException(Resources.CameraNotSupported);
				}
				else
				{
					try
					{
						ICMPCapture camera = sdkParent.SessionManager.SafeCom as ICMPCapture;
						if (camera != null)
						{
							lock (stateLock)
							{
								pendingOperations[picture.PictureIdLong] = new KeyValuePair<CmpAsync, Picture>(ar, picture);
							}
							int rc = camera.RemoveCapturedData(picture.PictureIdLong);
							if (CmpStatus.Succeeded(rc))
							{
								exception = null;
							}
							else
							{
								exception = new CmpCallFailedException(rc);
								Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.RemoveCapturedData", rc);
							}
						}
						else
						{
							exception = new CmpException(Resources.ComInterfaceCastError("ICMPCapture"));
						}
					}
					catch (COMException comEx)
					{
						exception = new CmpException(comEx.Message, comEx);
					}
				}

				if (raiseCallback || (exception != null))
				{
					// exception not null - call failed to be issued or picture was already removed
					if (exception != null)
					{
						lock (stateLock)
						{
							pendingOperations.Remove(picture.PictureIdLong);
						}
					}

					ar.SetCompleted(exception);

					if (endCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							endCallback(ar);
						});
					}
				}
			});

			return ar;
		}

		/// <summary>
		/// Ends an asynchronous request to take a picture.
		/// </summary>
		/// <param name="asyncResult">An <see cref="IAsyncResult"/> object that was obtained from a previous call to TakePicture.</param>
		public void EndRemovePicture(IAsyncResult asyncResult)
		{
			CmpAsync.EndAsyncOperation(asyncResult, RemovePictureAsyncTag);
		}

		/// <summary>
		/// Removes a picture from the user's device.
		/// </summary>
		/// <param name="picture">The picture to remove.</param>
		public void RemovePicture(Picture picture)
		{
			IAsyncResult asyncResult = BeginRemovePicture(picture, null);
			EndRemovePicture(asyncResult);
		}

		/// <summary>
		/// Completion handler for V2 captures, keyed by the long capture id. Events for ids not in
		/// pendingOperations, such as ones already timed out, disconnected or failed to issue, are
		/// dropped. The entry leaves both collections under the lock before completion, so a racing
		/// timeout cannot complete it a second time.
		/// </summary>
		private void Camera_PictureCaptured(int rc, long uniqueId, string pictureMetadata, string Filename, string thumbnail, int PictureSize, CMP_CAPTURE_QUALITY Quality, CMP_CAPTURE_CAMERA CameraSelection, CMP_IMAGE_FORMAT Encoding, int DesiredWidth, int DesiredHeight, CMP_THUMBNAIL_TYPE ThumbnailType, short ThumbnailWidth, short ThumbnailHeight)
		{
			// we need to figure out of the event is one we care about
			bool isPending = false;
			KeyValuePair<CmpAsync, Picture> entry;

			lock (stateLock)
			{
				if (pendingOperations.ContainsKey(uniqueId))
				{
					entry = pendingOperations[uniqueId];
					pendingOperations.Remove(uniqueId);
					// Removal matches the KeyValuePair by value, the same CmpAsync and Picture
					// references that were inserted into operationsByTimeout.
					operationsByTimeout.Remove(entry);
					isPending = true;

					// stopping the timer & resetting it (to ensure that we stall until this is dispatched)
					timeoutTimer.Stop();
				}
				else
				{
					entry = default(KeyValuePair<CmpAsync, Picture>);
				}
			}

			if (isPending)
			{
				{
					// resetting
					ResetTimer();

					CmpAsync async = entry.Key;
					Picture picture = entry.Value;

					Exception exception = null;
					if (CmpStatus.Succeeded(rc))
					{
						picture.FileName = Filename;
						picture.Size = PictureSize;
						picture.Format = (PictureImageFormat)Encoding;
						picture.SetMetaData(pictureMetadata);
						picture.ThumbnailFileName = thumbnail;
						picture.Quality = (int)Quality;
						picture.Camera = (Obrotro.Cmp.CameraSelection)CameraSelection;
						picture.ThumbnailType = (Obrotro.Cmp.ThumbnailType)ThumbnailType;
						picture.Resolution = new System.Windows.Size(DesiredWidth, DesiredHeight);
					}
					else
					{
						exception = new CmpCallFailedException(rc);
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICMPCapture.CapturePicture", rc);
					}

					async.SetCompleted(exception, picture);

					if (picture.EndCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							picture.EndCallback(async);
						});
					}
				}
			}
		}

		/// <summary>
		/// Completion handler for V1 pictures, keyed by the int picture id, which is widened to
		/// long to match the PictureIdLong key. The same exactly-once rule applies as for V2
		/// captures.
		/// </summary>
		void CmpCom_PictureTaken(int rc, int pictureID, CMP_IMAGE_FORMAT Format, int PictureSize, string Filename)
		{
			// we need to figure out of the event is one we care about
			bool isPending = false;
			KeyValuePair<CmpAsync, Picture> entry;

			lock (stateLock)
			{
				if (pendingOperations.ContainsKey(pictureID))
				{
					entry = pendingOperations[pictureID];
					pendingOperations.Remove(pictureID);
					operationsByTimeout.Remove(entry);
					isPending = true;

					// stopping the timer & resetting it (to ensure that we stall until this is dispatched)
					timeoutTimer.Stop();
				}
				else
				{
					entry = default(KeyValuePair<CmpAsync, Picture>);
				}
			}

			if (isPending)
			{
				{
					// resetting
					ResetTimer();

					CmpAsync async = entry.Key;
					Picture picture = entry.Value;

					Exception exception = null;
					if (CmpStatus.Succeeded(rc))
					{
						picture.Format = (PictureImageFormat)Format;
						picture.FileName = Filename;
						picture.Size = PictureSize;
					}
					else
					{
						exception = new CmpCallFailedException(rc);
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICamera.TakePicture", rc);
					}

					async.SetCompleted(exception, picture);

					if (picture.EndCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							picture.EndCallback(async);
						});
					}
				}
			}
		}

		void Camera_CameraPictureRemoved(int rc, int PictureID)
		{
			OnRemovePicture(rc, PictureID, "ICamera.RemovePicture");
		}

		void Camera_CaptureMediaRemoved(int rc, long captureId)
		{
			OnRemovePicture(rc, captureId, "ICMPCapture.RemoveCapturedData");
		}

		/// <summary>
		/// Shared completion for V1 and V2 removals. Removal entries are never put in
		/// operationsByTimeout, so they have no timeout and end only by this event or a disconnect.
		/// A null Key marks an id that is not ours.
		/// </summary>
		void OnRemovePicture(int rc, long id, string comMethod)
		{
			// we need to figure out of the event is one we care about
			KeyValuePair<CmpAsync, Picture> entry;

			lock (stateLock)
			{
				if (pendingOperations.ContainsKey(id))
				{
					entry = pendingOperations[id];
					pendingOperations.Remove(id);
				}
				else
				{
					entry = new KeyValuePair<CmpAsync, Picture>(null, null);
				}
			}

			if (entry.Key != null)
			{
				{
					CmpAsync async = entry.Key;
					Picture picture = entry.Value;

					Exception exception = null;
					if (CmpStatus.Succeeded(rc))
					{
						// Marking the picture deleted makes a later remove request complete at
						// once without calling into COM.
						picture.IsDeleted = true;
					}
					else
					{
						exception = new CmpCallFailedException(rc);
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), comMethod, rc);
					}

					async.SetCompleted(exception);

					if (picture.EndCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							picture.EndCallback(async);
						});
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the single timer from the head of operationsByTimeout, which is kept sorted by
		/// DueTime ascending, so only the earliest deadline is ever armed. With an empty list the
		/// timer stays stopped. Example: heads due at now+2s and now+30s arm a 2000 ms interval;
		/// when the first completes the next reset arms about 28000 ms.
		/// </summary>
		void ResetTimer()
		{
			// IMPORTANT: Stopping the timer MUST be performed by the caller, because when recursed there is a race condition
			// where the timer is started BEFORE the callback has completed, which breaks the whole operation.

			lock (stateLock)
			{
				timeoutTimer.Stop();

				if (operationsByTimeout.Count > 0)
				{
					KeyValuePair<CmpAsync, Picture> top = operationsByTimeout[0];
					TimeSpan delta = top.Value.DueTime - DateTime.UtcNow;

					// see if we need to fire immediately
					timeoutTimer.Interval = CaptureHelpers.FormatInterval(delta.TotalMilliseconds);
					timeoutTimer.Start();
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread with AutoReset false, so it fires once per ResetTimer. It
		/// times out at most one operation per tick, the head and only if IsDue, then re-arms for
		/// the rest; an early or stale tick that finds the head not yet due just re-arms.
		/// </summary>
		void TimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			bool reset = false;
			KeyValuePair<CmpAsync, Picture> top;
			{
				reset = false;
				CmpAsync timedoutAsync = null;
				Picture timedoutPicture = null;

				lock (stateLock)
				{
					if (operationsByTimeout.Count > 0)
					{
						top = operationsByTimeout[0];
						if (top.Value.IsDue)
						{
							timedoutAsync = top.Key;
							timedoutPicture = top.Value;

							// Removing from both collections under the lock means a late
							// PictureTaken or PictureCaptured event for this id finds nothing and
							// is ignored, so the operation completes exactly once.
							operationsByTimeout.RemoveAt(0);
							pendingOperations.Remove(timedoutPicture.PictureIdLong);
						}

						reset = (operationsByTimeout.Count > 0);
					}
				}

				// Re-armed before the timeout is raised so the remaining deadlines keep running
				// even if completion or callback dispatch is slow.
				if (reset)
				{
					ResetTimer();
				}

				// Now we have removed the entries we know are not going to be coming, we can raise the event
				if ((timedoutAsync != null) && (timedoutPicture != null))
				{
					timedoutAsync.SetCompleted(new TimeoutException(Resources.TakePictureTimeout), timedoutPicture);

					if (timedoutPicture.EndCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							timedoutPicture.EndCallback(timedoutAsync);
						});
					}
				}
			}
		}

		/// <summary>
		/// Each capability is queried into locals and published together under the lock, so readers
		/// never see a half-updated set. A failed query counts as false. Sub-capabilities are
		/// queried only when their parent is enabled, so a disabled parent leaves every child
		/// false.
		/// </summary>
		void OnLoadCapabilities(object sender, EventArgs e)
		{
			bool takePicture = false;
			bool jpegSupportedV1 = false;
			bool pngSupportedV1 = false;

			bool takePictureV2 = false;
			bool setQualityV2 = false;
			bool setResolutionV2 = false;
			bool setDefaultCameraV2 = false;
			bool createThumbnailV2 = false;
			bool createCustomThumbnailV2 = false;
			bool encodingJpegV2 = false;
			bool encodingPngV2 = false;

			// We can obtain the following capabilities:
			// - Is the "basic" capability enabled
			// - For each type: Whether or not the web service believes the site supports the given type
			ICapabilities rawCom = sdkParent.SessionManager.SafeCom as ICapabilities;
			if (rawCom != null)
			{
				int rc;
				bool value;

				// These are the only checks we do for a legacy server
				rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_TAKE_PICTURE, (int)TakePictureCaps.CAP_TAKE_PICTURE_ENABLE, out value);
				takePicture = CmpStatus.Succeeded(rc) ? value : false;
				if (!CmpStatus.Succeeded(rc))
				{
					Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_TAKE_PICTURE / CAP_TAKE_PICTURE_ENABLE", rc);
				}
				if (takePicture)
				{
					rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_TAKE_PICTURE, (int)TakePictureCaps.CAP_TAKE_PICTURE_JPEG, out value);
					jpegSupportedV1 = CmpStatus.Succeeded(rc) ? value : false;
					if (!CmpStatus.Succeeded(rc))
					{
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_TAKE_PICTURE / CAP_TAKE_PICTURE_JPEG", rc);
					}

					rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_TAKE_PICTURE, (int)TakePictureCaps.CAP_TAKE_PICTURE_PNG, out value);
					pngSupportedV1 = CmpStatus.Succeeded(rc) ? value : false;
					if (!CmpStatus.Succeeded(rc))
					{
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_TAKE_PICTURE / CAP_TAKE_PICTURE_PNG", rc);
					}
				}

				// These are the checks we do require for a V2 server.
				rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_ENABLE, out value);
				bool capEnable = CmpStatus.Succeeded(rc) ? value : false;
				if (!CmpStatus.Succeeded(rc))
				{
					Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_ENABLE", rc);
				}
				if (capEnable)
				{
					rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE, out value);
					takePictureV2 = CmpStatus.Succeeded(rc) ? value : false;
					if (!CmpStatus.Succeeded(rc))
					{
						Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE", rc);
					}

					if (takePictureV2)
					{
						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_SET_QUALITY, out value);
						setQualityV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_SET_QUALITY", rc);
						}

						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_SET_RESOLUTION, out value);
						setResolutionV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_SET_RESOLUTION", rc);
						}

						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_SET_DEFAULT_CAMERA, out value);
						setDefaultCameraV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_SET_DEFAULT_CAMERA", rc);
						}

						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_CREATE_THUMBNAIL, out value);
						createThumbnailV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_CREATE_THUMBNAIL", rc);
						}

						if (createThumbnailV2)
						{
							rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_CUSTOM_THUMBNAIL, out value);
							createCustomThumbnailV2 = CmpStatus.Succeeded(rc) ? value : false;
							if (!CmpStatus.Succeeded(rc))
							{
								Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_CUSTOM_THUMBNAIL", rc);
							}
						}

						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_FORMAT_JPEG, out value);
						encodingJpegV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_FORMAT_JPEG", rc);
						}

						rc = rawCom.GetCapabilityBool(CMP_CAP_ID.CAPID_CAPTURE, (int)CMP_CAP_CAPTURE.CAP_CAPTURE_PICTURE_FORMAT_PNG, out value);
						encodingPngV2 = CmpStatus.Succeeded(rc) ? value : false;
						if (!CmpStatus.Succeeded(rc))
						{
							Diagnostics.TraceCmpComError(MethodBase.GetCurrentMethod(), "ICapabilities.GetCapabilityBool: CAPID_CAPTURE / CAP_CAPTURE_PICTURE_FORMAT_PNG", rc);
						}
					}
				}
			}
			else
			{
				Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Failed to query ICapabilities interface");
			}

			// Now apply the state changes to the instance
			lock (stateLock)
			{
				capTakePicture = takePicture;
				capJpegSupportedV1 = jpegSupportedV1;
				capPngSupportedV1 = pngSupportedV1;

				capTakePictureV2 = takePictureV2;
				capSetQualityV2 = setQualityV2;
				capSetResolutionV2 = setResolutionV2;
				capSetDefaultCameraV2 = setDefaultCameraV2;
				capCreateThumbnailV2 = createThumbnailV2;
				capCreateCustomThumbnailV2 = createCustomThumbnailV2;
				capEncodingJpegV2 = encodingJpegV2;
				capEncodingPngV2 = encodingPngV2;

				// When both V1 and V2 are enabled, a mismatch in the reported formats is only
				// traced. IsFormatSupported uses the OR of the two.
				if (capTakePicture && capTakePictureV2)
				{
					// Some consistency checking
					if (capJpegSupportedV1 != capEncodingJpegV2)
					{
						Diagnostics.Trace(TraceEventType.Warning, 0, MethodBase.GetCurrentMethod(), "The V1 and V2 JPEG format capabilities do not match.");
					}
					if (capPngSupportedV1 != capEncodingPngV2)
					{
						Diagnostics.Trace(TraceEventType.Warning, 0, MethodBase.GetCurrentMethod(), "The V1 and V2 PNG format capabilities do not match.");
					}
				}
			}
		}

		/// <summary>
		/// Fails every pending take and remove with a disconnect exception, since no completion
		/// event will arrive after the session ends. The collections are emptied under the lock
		/// first, so late events and timer ticks find nothing. Callbacks then run outside the lock.
		/// </summary>
		void OnSessionDisconnectedInternal(object sender, EventArgs e)
		{
			// Unregister all the calls
			List<KeyValuePair<CmpAsync, Picture>> failures;
			lock (stateLock)
			{
				timeoutTimer.Stop();

				failures = pendingOperations.Values.ToList();
				pendingOperations.Clear();
				operationsByTimeout.Clear();
			}

			// Call them back with async canceled messages
			foreach (KeyValuePair<CmpAsync, Picture> value in failures)
			{
				{
					CmpAsync async = value.Key;
					Picture picture = value.Value;

					async.SetCompleted(new CmpException(Resources.DisconnectWaitingForAsyncCompletion(picture.PendingOperationName)));

					if (picture.EndCallback != null)
					{
						sdkParent.BeginExternalDispatch(delegate
						{
							picture.EndCallback(async);
						});
					}
				}
			}

			// Reset the capabilities
			lock (stateLock)
			{
				capTakePicture = false;
				capJpegSupportedV1 = false;
				capPngSupportedV1 = false;

				capTakePictureV2 = false;
				capSetQualityV2 = false;
				capSetResolutionV2 = false;
				capSetDefaultCameraV2 = false;
				capCreateThumbnailV2 = false;
				capCreateCustomThumbnailV2 = false;
				capEncodingJpegV2 = false;
				capEncodingPngV2 = false;
			}
		}

		enum TakePictureCaps: int
		{
			CAP_TAKE_PICTURE_ENABLE = 0,
			CAP_TAKE_PICTURE_JPEG   = 1,
			CAP_TAKE_PICTURE_PNG    = 2,
		}

		/// <summary>
		/// The cast relies on PictureImageFormat and CMP_IMAGE_FORMAT sharing numeric values.
		/// Values that are not defined in the COM enum throw instead of passing through.
		/// </summary>
		CMP_IMAGE_FORMAT LocalToCmpImageFormat(PictureImageFormat format)
		{
			if (Enum.IsDefined(typeof(CMP_IMAGE_FORMAT), (int)format))
			{
				return (CMP_IMAGE_FORMAT)format;
			}

			Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "CMP.NET out of sync with CMPCOM version. {0} has no CMPCOM equivalent.", format);
			throw new ArgumentOutOfRangeException("format");
		}

		#region Implementation of IDisposable

		/// <summary>
		/// Releases resources used by this Camera object.
		/// </summary>
		public void Dispose()
		{
			OnDispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Frees the resources used by this Camera object.
		/// </summary>
		/// <param name="disposeManaged">True if the system is disposing of the object, false if the garbage collector is.</param>
		private void OnDispose(bool disposeManaged)
		{
			if (disposeManaged)
			{
				if (timeoutTimer != null)
					timeoutTimer.Dispose();
			}
		}

		#endregion
	}
}
